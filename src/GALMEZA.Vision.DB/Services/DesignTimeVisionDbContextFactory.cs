/*
 * Lets the EF Core design-time tools build a VisionDbContext on the MySQL provider, using a
 * connection string passed as the first tool argument.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;


namespace GALMEZA.Vision.DB.Services;

internal class DesignTimeVisionDbContextFactory : IDesignTimeDbContextFactory<VisionDbContext>
{
    public VisionDbContext CreateDbContext(string[] args)
    {
        Console.WriteLine("Creating Design Time DB Context, connection string must be passed using Args, e.g. -Args '\"{@Conn}\"'.");
        // A null argument array and an empty one both raise ArgumentNullException. Any arguments
        // after the first are ignored.
        if(args == null || args.Length == 0) throw new ArgumentNullException(nameof(args));

        var conn = args[0];
        Console.WriteLine("Connection string received.");
        var optionsBuilder = new DbContextOptionsBuilder<VisionDbContext>();
        optionsBuilder.UseMySQL(conn);
        
        return new VisionDbContext(optionsBuilder.Options);
    }
}
