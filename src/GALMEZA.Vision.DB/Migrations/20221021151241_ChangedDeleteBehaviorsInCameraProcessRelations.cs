/*
 * An Entity Framework Core migration whose Up step runs a raw MySQL script that drops the two
 * foreign keys on the cameravprocess link table and re-adds them with the same names and columns,
 * so that deleting a camera or a process row also deletes its link rows. Down is empty, so
 * reverting this migration leaves the cascade rules in place.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GALMEZA.Vision.DB.Migrations
{
    /// <inheritdoc />
    public partial class ChangedDeleteBehaviorsInCameraProcessRelations : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
                // The script stores the session's UNIQUE_CHECKS, FOREIGN_KEY_CHECKS and SQL_MODE
                // in user variables, turns off both checks while the keys are swapped, and then
                // restores the stored values. Only the delete rule changes to CASCADE; updates
                // stay NO ACTION.
                migrationBuilder.Sql(
                  @"SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0;
                                   SET @OLD_FOREIGN_KEY_CHECKS=@@FOREIGN_KEY_CHECKS, FOREIGN_KEY_CHECKS=0;
                                   SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='ONLY_FULL_GROUP_BY,STRICT_TRANS_TABLES,NO_ZERO_IN_DATE,NO_ZERO_DATE,ERROR_FOR_DIVISION_BY_ZERO,NO_ENGINE_SUBSTITUTION';
                                   
                                   ALTER TABLE `cameravprocess` 
                                   DROP FOREIGN KEY `fk_process_has_camera_camera1`,
                                   DROP FOREIGN KEY `fk_process_has_camera_process1`;
                                   
                                   ALTER TABLE `cameravprocess` 
                                   ADD CONSTRAINT `fk_process_has_camera_camera1`
                                     FOREIGN KEY (`camerasId`)
                                     REFERENCES `camera` (`Id`)
                                     ON DELETE CASCADE
                                     ON UPDATE NO ACTION,
                                   ADD CONSTRAINT `fk_process_has_camera_process1`
                                     FOREIGN KEY (`processesId`)
                                     REFERENCES `process` (`Id`)
                                     ON DELETE CASCADE
                                     ON UPDATE NO ACTION;
                                   
                                   
                                   SET SQL_MODE=@OLD_SQL_MODE;
                                   SET FOREIGN_KEY_CHECKS=@OLD_FOREIGN_KEY_CHECKS;
                                   SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS;",
                  suppressTransaction: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
