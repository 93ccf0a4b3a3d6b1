/*
 * Adds a non-null integer Position column to the process_parameter and preprocess_parameter tables
 * and fills it in for existing rows. For each table, Up first adds the column and then runs an
 * UPDATE, which needs the column to exist. Each row's position is its id minus the smallest id
 * among rows that share its method id. Down drops both columns, so the filled-in values are lost
 * on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GALMEZA.Vision.DB.Migrations
{
    internal partial class AddedPositionInParameters : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of 0 gives existing rows a value, since the column is non-null.
            migrationBuilder.AddColumn<int>(
                name: "Position",
                table: "process_parameter",
                type: "int",
                nullable: false,
                defaultValue: 0);
            // MySQL multi-table UPDATE. For example, if one method has rows with ids 5, 6 and 9,
            // they get positions 0, 1 and 4. Gaps between ids stay as gaps between positions, and
            // the lowest id of each method gets 0.
            migrationBuilder.Sql(@"UPDATE process_parameter to_update
                                    INNER JOIN
                                    (SELECT id, min_id, (id - min_id) AS position 
                                        FROM process_parameter min_join_left
                                        JOIN (SELECT process_parameter.Process_method_id, MIN(id) as min_id FROM process_parameter GROUP BY Process_method_id) min_join_right
                                        ON min_join_left.Process_method_id = min_join_right.Process_method_id) min_id_relations
                                    ON to_update.Id = min_id_relations.Id
                                    SET to_update.Position = min_id_relations.position");
            migrationBuilder.AddColumn<int>(
                name: "Position",
                table: "preprocess_parameter",
                type: "int",
                nullable: false,
                defaultValue: 0);
            // Same fill-in as above, grouped by Preprocess_method_id.
            migrationBuilder.Sql(@"UPDATE preprocess_parameter to_update
                                    INNER JOIN
                                    (SELECT id, min_id, (id - min_id) AS position
                                        FROM preprocess_parameter min_join_left
                                        JOIN(SELECT preprocess_parameter.Preprocess_method_id, MIN(id) as min_id FROM preprocess_parameter GROUP BY Preprocess_method_id) min_join_right
                                        ON min_join_left.Preprocess_method_id = min_join_right.Preprocess_method_id) min_id_relations
                                    ON to_update.Id = min_id_relations.Id
                                    SET to_update.Position = min_id_relations.position");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Position",
                table: "process_parameter");

            migrationBuilder.DropColumn(
                name: "Position",
                table: "preprocess_parameter");
        }
    }
}
