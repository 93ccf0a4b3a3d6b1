/*
 * Entity Framework Core migration that adds a nullable Description column, up to 300 characters
 * and defaulting to NULL, after Name in the MySQL vmodel table by running raw SQL.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GALMEZA.Vision.DB.Migrations
{
    public partial class AddedDescriptionColumnToVmodelTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			// The old unique-check, foreign-key-check and SQL_MODE values are saved in session
			// variables first and restored at the end, so the connection's later statements keep
			// their settings; false leaves the statement inside the migration's transaction.
			migrationBuilder.Sql(@"SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0;
                                   SET @OLD_FOREIGN_KEY_CHECKS=@@FOREIGN_KEY_CHECKS, FOREIGN_KEY_CHECKS=0;
                                   SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='ONLY_FULL_GROUP_BY,STRICT_TRANS_TABLES,NO_ZERO_IN_DATE,NO_ZERO_DATE,ERROR_FOR_DIVISION_BY_ZERO,NO_ENGINE_SUBSTITUTION';
                                   
                                   ALTER TABLE `vmodel` 
                                   ADD COLUMN `Description` VARCHAR(300) NULL DEFAULT NULL AFTER `Name`;
                                   
                                   SET SQL_MODE=@OLD_SQL_MODE;
                                   SET FOREIGN_KEY_CHECKS=@OLD_FOREIGN_KEY_CHECKS;
                                   SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS;", false);
		}

        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
