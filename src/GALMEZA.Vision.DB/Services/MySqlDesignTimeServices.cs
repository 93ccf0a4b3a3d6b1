/*
 * Registers the MySQL Entity Framework services and then the core relational design-time services,
 * so design-time tooling can build its service container for this provider.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MySql.EntityFrameworkCore.Extensions;

namespace GALMEZA.Vision.DB.Services;

internal class MysqlEntityFrameworkDesignTimeServices : IDesignTimeServices
{
    public void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
    {
        serviceCollection.AddEntityFrameworkMySQL();
        // TryAdd registration only fills in services that are not already registered, so the MySQL
        // registrations made just above stay in place.
        new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection)
            .TryAddCoreServices();
    }
}
