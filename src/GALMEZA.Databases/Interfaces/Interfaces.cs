using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace GALMEZA.Databases.Interfaces
{
    public interface IDbContextBase
    {
        /// <summary>
        /// Loads the collection that <paramref name="propertyExpression"/> names on <paramref name="entity"/>.
        /// </summary>
        void LoadCollection<TEntity, TProperty>(TEntity entity, Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression)
            where TEntity : class
            where TProperty : class;
    }

    public interface IBasicContext
    {
    }

    /// <summary>
    /// The switches of a database context.
    /// </summary>
    public interface IDbConfigurationManager
    {
        bool LazyLoadingEnabled { get; set; }
        bool ValidateOnSaveEnabled { get; set; }
        bool AutoDetectChangesEnabled { get; set; }
        bool ProxyCreationEnabled { get; set; }
    }
}
