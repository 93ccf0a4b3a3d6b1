// STAND-IN FOR THE HOST: MariaDB in place of MySQL.
// Oracle's MySql.EntityFrameworkCore takes its migration lock with "SELECT GET_LOCK('__EFMigrationsLock',-1);" and
// reads the answer as Int64. MySQL waits forever on a negative timeout and answers a BIGINT; MariaDB answers NULL
// to a negative timeout and an INT, so Migrate() fails before the first migration. This interceptor replaces that
// one statement with a lock MariaDB grants (a year's timeout) and hands its answer on as Int64; every other command
// is left alone. It is wired in CustomDbContextBase.OnConfiguring, where the context configures its provider.
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace GALMEZA.Databases.Models.Stubs
{
    public sealed class MariaDbMigrationLockInterceptor : DbCommandInterceptor
    {
        private const string ProviderLockSql = "SELECT GET_LOCK('__EFMigrationsLock',-1);";
        private const string MariaDbLockSql = "SELECT GET_LOCK('__EFMigrationsLock',31536000);";

        public static MariaDbMigrationLockInterceptor Instance { get; } = new();

        private MariaDbMigrationLockInterceptor()
        {
        }

        public override InterceptionResult<object> ScalarExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<object> result)
        {
            ReplaceLock(command);
            return result;
        }

        public override ValueTask<InterceptionResult<object>> ScalarExecutingAsync(DbCommand command, CommandEventData eventData,
            InterceptionResult<object> result, CancellationToken cancellationToken = default)
        {
            ReplaceLock(command);
            return ValueTask.FromResult(result);
        }

        public override object ScalarExecuted(DbCommand command, CommandExecutedEventData eventData, object result)
        {
            return LockResult(command, result);
        }

        public override ValueTask<object> ScalarExecutedAsync(DbCommand command, CommandExecutedEventData eventData, object result,
            CancellationToken cancellationToken = default)
        {
            return ValueTask.FromResult(LockResult(command, result));
        }

        private static void ReplaceLock(DbCommand command)
        {
            if (command.CommandText.Trim() == ProviderLockSql)
            {
                command.CommandText = MariaDbLockSql;
            }
        }

        private static object LockResult(DbCommand command, object result)
        {
            return command.CommandText == MariaDbLockSql && result is int granted ? (long)granted : result;
        }
    }
}
