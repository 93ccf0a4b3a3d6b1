namespace GALMEZA.Databases.Models
{
    public enum DatabaseServerType
    {
        Invalid = 0,
    }

    /// <summary>
    /// How a created object is handled: whether it is added to the database context.
    /// </summary>
    public class DbAddConditions
    {
        public DbAddConditions(bool addToDbContext)
        {
            AddToDbContext = addToDbContext;
        }

        public bool AddToDbContext { get; }

        public static DbAddConditions DefaultConditions { get; } = new(true);
    }

    /// <summary>
    /// As <see cref="DbAddConditions"/>, and whether the object's name is made unique first.
    /// </summary>
    public class DbNameAddConditions : DbAddConditions
    {
        public DbNameAddConditions(bool addToDbContext, bool validateName) : base(addToDbContext)
        {
            ValidateName = validateName;
        }

        public bool ValidateName { get; }

        public static new DbNameAddConditions DefaultConditions { get; } = new(true, true);
    }
}
