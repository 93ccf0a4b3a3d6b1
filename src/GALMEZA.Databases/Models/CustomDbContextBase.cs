using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace GALMEZA.Databases.Models
{
    /// <summary>
    /// Base of the product's database contexts: the connection setting, temporary ids for new objects and name checks.
    /// </summary>
    public abstract class CustomDbContextBase : DbContext
    {
        /// <summary>
        /// The settings file, beside the application, that holds the connection strings by setting name.
        /// </summary>
        public const string SettingsFileName = "dbsettings.json";

        private readonly Dictionary<Type, int> _lastIndexValues = new();

        protected CustomDbContextBase(DbContextOptions options, DatabaseServerType serverType, string contextNamespace)
            : base(options)
        {
            ServerType = serverType;
            ContextNamespace = contextNamespace;
        }

        protected CustomDbContextBase(DatabaseServerType serverType, string contextNamespace)
        {
            ServerType = serverType;
            ContextNamespace = contextNamespace;
        }

        protected DatabaseServerType ServerType { get; }

        protected string ContextNamespace { get; }

        /// <summary>
        /// The name of the connection setting this context uses.
        /// </summary>
        protected abstract string ConnSettingName { get; }

        /// <summary>
        /// Reads the connection string named <paramref name="settingName"/> from the settings file.
        /// </summary>
        public static string GetConnectionString(string settingName)
        {
            var path = Path.Combine(AppContext.BaseDirectory, SettingsFileName);
            using var settings = JsonDocument.Parse(File.ReadAllText(path));
            if (!settings.RootElement.TryGetProperty("ConnectionStrings", out var connections)
                || !connections.TryGetProperty(settingName, out var connection))
            {
                throw new InvalidOperationException($"The connection setting '{settingName}' is missing in '{path}'.");
            }

            return connection.GetString();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseMySQL(GetConnectionString(ConnSettingName));
            }

            optionsBuilder.UseLazyLoadingProxies().AddInterceptors(Stubs.MariaDbMigrationLockInterceptor.Instance);
        }

        /// <summary>
        /// Registers the types that <see cref="GetIndexValue{T}"/> hands temporary ids out for.
        /// </summary>
        protected void RegisterIndexTypes(List<Type> types)
        {
            foreach (var type in types)
            {
                _lastIndexValues.TryAdd(type, 0);
            }
        }

        /// <summary>
        /// Returns a new temporary (negative) id for an unsaved object of type <typeparamref name="T"/>, unique in this context.
        /// On save it is replaced by the id the database generates.
        /// </summary>
        public int GetIndexValue<T>()
        {
            if (!_lastIndexValues.TryGetValue(typeof(T), out var last))
            {
                throw new InvalidOperationException($"No temporary ids are registered for type '{typeof(T).Name}'.");
            }

            _lastIndexValues[typeof(T)] = --last;
            return last;
        }

        /// <summary>
        /// Refuses with <see cref="ArgumentException"/> a name that <typeparamref name="T"/> cannot store:
        /// null, blank, or longer than its Name property allows.
        /// </summary>
        public void ValidateNameStringContent<T>(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"The name of a {typeof(T).Name} cannot be null or whitespace.", nameof(name));
            }

            var maxLength = typeof(T).GetProperty("Name")?.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength;
            if (name.Length > maxLength)
            {
                throw new ArgumentException($"The name of a {typeof(T).Name} cannot exceed {maxLength} characters.", nameof(name));
            }
        }

        public void LoadCollection<TEntity, TProperty>(TEntity entity, Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression)
            where TEntity : class
            where TProperty : class
        {
            Entry(entity).Collection(propertyExpression).Load();
        }

        /// <summary>
        /// Removes <paramref name="item"/> from the context; derived contexts say which types they delete.
        /// </summary>
        public virtual Task<bool> DeleteItem(object item)
        {
            Remove(item);
            return Task.FromResult(true);
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            MarkTemporaryIds();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }

        public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            MarkTemporaryIds();
            return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }

        /// <summary>
        /// Marks the negative ids of added objects as temporary, so that the database generates their ids
        /// and the foreign keys that name them follow.
        /// </summary>
        private void MarkTemporaryIds()
        {
            if (ChangeTracker.AutoDetectChangesEnabled)
            {
                ChangeTracker.DetectChanges();
            }

            foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Added).ToList())
            {
                foreach (var key in entry.Metadata.FindPrimaryKey().Properties.Where(p => p.ValueGenerated == ValueGenerated.OnAdd))
                {
                    var property = entry.Property(key.Name);
                    if (property.CurrentValue is int id && id < 0)
                    {
                        property.IsTemporary = true;
                    }
                }
            }
        }
    }
}
