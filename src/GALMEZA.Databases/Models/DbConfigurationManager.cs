using GALMEZA.Databases.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace GALMEZA.Databases.Models
{
    /// <summary>
    /// The switches of a context: lazy loading and change detection are its change tracker's own;
    /// EF Core has no switch for validation on save or proxy creation, so those are only held here.
    /// </summary>
    public class DbConfigurationManager : IDbConfigurationManager
    {
        private readonly DbContext _context;

        public DbConfigurationManager(DbContext context)
        {
            _context = context;
        }

        public bool LazyLoadingEnabled
        {
            get => _context.ChangeTracker.LazyLoadingEnabled;
            set => _context.ChangeTracker.LazyLoadingEnabled = value;
        }

        public bool AutoDetectChangesEnabled
        {
            get => _context.ChangeTracker.AutoDetectChangesEnabled;
            set => _context.ChangeTracker.AutoDetectChangesEnabled = value;
        }

        public bool ValidateOnSaveEnabled { get; set; } = true;

        public bool ProxyCreationEnabled { get; set; } = true;
    }
}
