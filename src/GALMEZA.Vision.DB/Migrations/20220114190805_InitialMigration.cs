/*
 * Builds the vision database on MySQL from raw SQL, seeds one process method with two parameters,
 * repoints the parameter values of fiducial steps onto them, and describes the resulting Entity
 * Framework model. Up runs six SQL batches in a fixed order: the table script, the method insert,
 * two parameter inserts that find that method by its Type, and two updates that find those
 * parameters by name. Each later batch reads rows written by an earlier one. Tables are created
 * with IF NOT EXISTS and every insert is guarded by NOT EXISTS, so a rerun adds no duplicate rows.
 * BuildTargetModel lists the same tables as entities, keys, indexes and relationships.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace GALMEZA.Vision.DB.Migrations
{
    /// <summary>
    /// The DbContext attribute ties the migration to VisionDbContext, so it is applied only with
    /// that context. The Migration attribute supplies the id string that the framework sorts
    /// migrations by and writes to its history table once the migration has run.
    /// </summary>
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(VisionDbContext))]
    [Migration("20220114190805_InitialMigration")]
    internal class InitialMigration : Migration
    {
        /// <summary>
        /// Applies schema and seed data as six raw SQL calls whose order matters. The tables must
        /// exist before rows are inserted. The Type 9 process method must exist before its
        /// parameters are added, because the parameter inserts read its Id. Both parameters must
        /// exist before the updates look them up by name. None of these statements go through the
        /// model from BuildTargetModel; every one is literal MySQL text.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The table script saves the session's unique-check, foreign-key-check, SQL mode and
            // character-set settings into user variables, switches the checks off, and restores
            // everything after COMMIT. Foreign key checks must be off because the tables are
            // created in alphabetical order and several reference tables defined later: camera
            // points at camera_control, and process points at vmodel. CREATE TABLE IF NOT EXISTS
            // leaves an existing table as it is, so a database that already has these tables keeps
            // its current columns.
            migrationBuilder.Sql(
                          @"-- phpMyAdmin SQL Dump
                            -- version 4.8.5
                            -- https://www.phpmyadmin.net/
                            --
                            -- Servidor: 127.0.0.1:3306
                            -- Tiempo de generación: 18-02-2022 a las 00:13:59
                            -- Versión del servidor: 5.7.26
                            -- Versión de PHP: 7.2.18

                            SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0;
                            SET @OLD_FOREIGN_KEY_CHECKS=@@FOREIGN_KEY_CHECKS, FOREIGN_KEY_CHECKS=0;
                            SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='ONLY_FULL_GROUP_BY,STRICT_TRANS_TABLES,NO_ZERO_IN_DATE,NO_ZERO_DATE,ERROR_FOR_DIVISION_BY_ZERO,NO_ENGINE_SUBSTITUTION';
                            SET AUTOCOMMIT = 0;

                            START TRANSACTION;


                            /*!40101 SET @OLD_CHARACTER_SET_CLIENT=@@CHARACTER_SET_CLIENT */;
                            /*!40101 SET @OLD_CHARACTER_SET_RESULTS=@@CHARACTER_SET_RESULTS */;
                            /*!40101 SET @OLD_COLLATION_CONNECTION=@@COLLATION_CONNECTION */;
                            /*!40101 SET NAMES utf8mb4 */;

                            --
                            -- Base de datos: `blind-dog`
                            --
                            CREATE DATABASE IF NOT EXISTS `blind-dog` DEFAULT CHARACTER SET utf8 COLLATE utf8_spanish_ci;
                            USE `blind-dog`;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `camera`
                            --

                            CREATE TABLE IF NOT EXISTS `camera` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Default_preset_id` int(11) DEFAULT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Conn` varchar(200) COLLATE utf8_spanish_ci DEFAULT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_camera_camera_control1_idx` (`Default_preset_id`),
                              CONSTRAINT `fk_camera_camera_control1` FOREIGN KEY (`Default_preset_id`) REFERENCES `camera_control` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `camera_control`
                            --

                            CREATE TABLE IF NOT EXISTS `camera_control` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Name` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Type` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Aperture` double NOT NULL,
                              `Exposure` double NOT NULL,
                              `Shutter` double NOT NULL,
                              `Gain` double NOT NULL,
                              `GainRed` double NOT NULL,
                              `GainGreen` double NOT NULL,
                              `GainBlue` double NOT NULL,
                              `Gamma` double NOT NULL,
                              `FlipX` tinyint(1) NOT NULL,
                              `FlipY` tinyint(1) NOT NULL,
                              PRIMARY KEY (`Id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `color`
                            --

                            CREATE TABLE IF NOT EXISTS `color` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Name` varchar(45) COLLATE utf8_spanish_ci NOT NULL,
                              `Red` tinyint(3) UNSIGNED NOT NULL,
                              `Green` tinyint(3) UNSIGNED NOT NULL,
                              `Blue` tinyint(3) UNSIGNED NOT NULL,
                              PRIMARY KEY (`Id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `coordinate`
                            --

                            CREATE TABLE IF NOT EXISTS `coordinate` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Search_zone_id` int(11) NOT NULL,
                              `X` double NOT NULL DEFAULT '0',
                              `Y` double NOT NULL DEFAULT '0',
                              `R1` double DEFAULT NULL,
                              `R2` double DEFAULT NULL,
                              `Theta_start` double DEFAULT NULL,
                              `Theta_end` double DEFAULT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Coordinate_SearchZone1_idx` (`Search_zone_id`),
                              CONSTRAINT `fk_Coordinate_SearchZone1` FOREIGN KEY (`Search_zone_id`) REFERENCES `search_zone` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `preprocess`
                            --

                            CREATE TABLE IF NOT EXISTS `preprocess` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Process_Id` int(11) NOT NULL,
                              `Preprocess_method_id` int(11) NOT NULL,
                              `Position` int(11) NOT NULL DEFAULT '0',
                              `Is_enabled` tinyint(1) NOT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Preprocess_Preprocess_type1_idx` (`Preprocess_method_id`),
                              KEY `fk_Preprocess_Process1_idx` (`Process_Id`),
                              CONSTRAINT `fk_Preprocess_Preprocess_type1` FOREIGN KEY (`Preprocess_method_id`) REFERENCES `preprocess_method` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                            CONSTRAINT `fk_Preprocess_Process1` FOREIGN KEY (`Process_Id`) REFERENCES `process` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `preprocess_method`
                            --

                            CREATE TABLE IF NOT EXISTS `preprocess_method` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Type` int(11) NOT NULL,
                              PRIMARY KEY (`Id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `preprocess_parameter`
                            --

                            CREATE TABLE IF NOT EXISTS `preprocess_parameter` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Preprocess_method_id` int(11) NOT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Data_type` int(1) NOT NULL,
                              `Default_value` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Min_value` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Max_value` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Parity` tinyint(1) NOT NULL,
                              `Is_user_changeable` tinyint(1) NOT NULL,
                              `Enum_source` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Preprocess_parameter_Preprocess_type1_idx` (`Preprocess_method_id`),
                              CONSTRAINT `fk_Preprocess_parameter_Preprocess_type1` FOREIGN KEY (`Preprocess_method_id`) REFERENCES `preprocess_method` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `preprocess_param_value`
                            --

                            CREATE TABLE IF NOT EXISTS `preprocess_param_value` (
                              `Preprocess_id` int(11) NOT NULL,
                              `Preprocess_parameter_id` int(11) NOT NULL,
                              `Color_id` int(11) DEFAULT NULL,
                              `Value` varchar(300) CHARACTER SET latin1 NOT NULL,
                              PRIMARY KEY (`Preprocess_id`,`Preprocess_parameter_id`),
                              KEY `fk_Preproc_param_value_Color1_idx` (`Color_id`),
                              KEY `fk_Preprocess_param_value_Preprocess1_idx` (`Preprocess_id`),
                              KEY `fk_Preproc_param_value_Preproc_parameter1` (`Preprocess_parameter_id`),
                              CONSTRAINT `fk_Preproc_param_value_Color1` FOREIGN KEY (`Color_id`) REFERENCES `color` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_Preproc_param_value_Preproc_parameter1` FOREIGN KEY (`Preprocess_parameter_id`) REFERENCES `preprocess_parameter` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_Preprocess_param_value_Preprocess1` FOREIGN KEY (`Preprocess_id`) REFERENCES `preprocess` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `process`
                            --

                            CREATE TABLE IF NOT EXISTS `process` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Vmodel_id` int(11) NOT NULL,
                              `Process_method_id` int(11) NOT NULL,
                              `camera_Id` int(11) DEFAULT NULL,
                              `camera_control_Id` int(11) DEFAULT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Position` int(11) NOT NULL,
                              `Capture_enabled` tinyint(1) NOT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Process_Method1_idx` (`Process_method_id`),
                              KEY `fk_Process_Vmodel1_idx` (`Vmodel_id`),
                              KEY `fk_process_camera1_idx` (`camera_Id`),
                              KEY `fk_process_camera_control1_idx` (`camera_control_Id`),
                              CONSTRAINT `fk_Process_Method1` FOREIGN KEY (`Process_method_id`) REFERENCES `process_method` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_Process_Vmodel1` FOREIGN KEY (`Vmodel_id`) REFERENCES `vmodel` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_process_camera1` FOREIGN KEY (`camera_Id`) REFERENCES `camera` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_process_camera_control1` FOREIGN KEY (`camera_control_Id`) REFERENCES `camera_control` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `process_method`
                            --

                            CREATE TABLE IF NOT EXISTS `process_method` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Type` int(11) NOT NULL,
                              PRIMARY KEY (`Id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `process_parameter`
                            --

                            CREATE TABLE IF NOT EXISTS `process_parameter` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Process_method_id` int(11) NOT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Data_type` int(1) NOT NULL,
                              `Default_value` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Min_value` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Max_value` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              `Parity` tinyint(1) NOT NULL,
                              `Is_user_changeable` tinyint(1) NOT NULL,
                              `Is_judgement` tinyint(1) NOT NULL,
                              `Enum_source` varchar(64) COLLATE utf8_spanish_ci DEFAULT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Proc_parameter_Proc_type1_idx` (`Process_method_id`),
                              CONSTRAINT `fk_Proc_parameter_Proc_type1` FOREIGN KEY (`Process_method_id`) REFERENCES `process_method` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `process_param_value`
                            --

                            CREATE TABLE IF NOT EXISTS `process_param_value` (
                              `Vstep_id` int(11) NOT NULL,
                              `Process_parameter_id` int(11) NOT NULL,
                              `Color_id` int(11) DEFAULT NULL,
                              `Is_editable` tinyint(1) NOT NULL,
                              `Value` varchar(64) CHARACTER SET latin1 NOT NULL,
                              `Details` varchar(300) COLLATE utf8_spanish_ci DEFAULT NULL,
                              PRIMARY KEY (`Vstep_id`,`Process_parameter_id`),
                              KEY `fk_Proc_param_value_Color1_idx` (`Color_id`),
                              KEY `fk_Process_param_value_vStep1_idx` (`Vstep_id`),
                              KEY `fk_Mp_value_Method_parameter1` (`Process_parameter_id`),
                              CONSTRAINT `fk_Mp_value_Method_parameter1` FOREIGN KEY (`Process_parameter_id`) REFERENCES `process_parameter` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_Proc_param_value_Color1` FOREIGN KEY (`Color_id`) REFERENCES `color` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION,
                              CONSTRAINT `fk_Process_param_value_vStep1` FOREIGN KEY (`Vstep_id`) REFERENCES `vstep` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `search_zone`
                            --

                            CREATE TABLE IF NOT EXISTS `search_zone` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Vstep_Id` int(11) NOT NULL,
                              `Shape_type` int(11) NOT NULL DEFAULT '0',
                              `Position` int(11) NOT NULL,
                              `Is_enabled` tinyint(1) NOT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Search_zone_vStep1_idx` (`Vstep_Id`),
                              CONSTRAINT `fk_Search_zone_vStep1` FOREIGN KEY (`Vstep_Id`) REFERENCES `vstep` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `vmodel`
                            --

                            CREATE TABLE IF NOT EXISTS `vmodel` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Vmodel_ref_id` int(11) DEFAULT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Is_deleted` tinyint(1) NOT NULL,
                              `Create_date` datetime NOT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_Vmodel_Vmodel1_idx` (`Vmodel_ref_id`),
                              CONSTRAINT `fk_Vmodel_Vmodel1` FOREIGN KEY (`Vmodel_ref_id`) REFERENCES `vmodel` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            -- --------------------------------------------------------

                            --
                            -- Estructura de tabla para la tabla `vstep`
                            --

                            CREATE TABLE IF NOT EXISTS `vstep` (
                              `Id` int(11) NOT NULL AUTO_INCREMENT,
                              `Process_id` int(11) NOT NULL,
                              `Name` varchar(64) COLLATE utf8_spanish_ci NOT NULL,
                              `Position` int(11) NOT NULL,
                              `Is_deleted` tinyint(1) NOT NULL,
                              `Is_fiducial` tinyint(1) NOT NULL,
                              PRIMARY KEY (`Id`),
                              KEY `fk_vStep_Process1_idx` (`Process_id`),
                              CONSTRAINT `fk_vStep_Process1` FOREIGN KEY (`Process_id`) REFERENCES `process` (`Id`) ON DELETE NO ACTION ON UPDATE NO ACTION
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8 COLLATE=utf8_spanish_ci;

                            COMMIT;

                            SET SQL_MODE=@OLD_SQL_MODE;
                            SET FOREIGN_KEY_CHECKS=@OLD_FOREIGN_KEY_CHECKS;
                            SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS;

                            /*!40101 SET CHARACTER_SET_CLIENT=@OLD_CHARACTER_SET_CLIENT */;
                            /*!40101 SET CHARACTER_SET_RESULTS=@OLD_CHARACTER_SET_RESULTS */;
                            /*!40101 SET COLLATION_CONNECTION=@OLD_COLLATION_CONNECTION */;"
            );


            // Adds one process_method row with Type 9 unless one already exists. The derived table
            // (SELECT 0, 9) supplies a single candidate row, and the outer WHERE NOT EXISTS drops
            // that row when a Type 9 method is present, so the statement inserts either one row or
            // none. An Id of 0 lets MySQL assign the next auto-increment value, unless the
            // session's SQL mode includes NO_AUTO_VALUE_ON_ZERO.
            migrationBuilder.Sql(
                @"INSERT INTO `process_method` (`Id`, `Type`)
                                   SELECT * FROM (SELECT 0, 9) AS new_value
                                   WHERE NOT EXISTS (SELECT `Id` FROM `process_method` WHERE `Type` = 9) LIMIT 1;");

            // Adds the parameter named 'Type' under the Type 9 method. The inner SELECT takes
            // Process_method_id from process_method, so it yields no rows, and inserts nothing,
            // when no Type 9 method exists. If several methods have Type 9, it yields one row per
            // method and LIMIT 1 keeps one of them. The NOT EXISTS test looks for a 'Type'
            // parameter under any Type 9 method, so a second run inserts nothing. Default, minimum
            // and maximum are stored as text ('2', '0', '2'), so the default sits at the top of
            // the range. Enum_source names 'TemplateMatchNormedType' as written.
            migrationBuilder.Sql(
                @"INSERT INTO `process_parameter` (`Id`, `Process_method_id`,`Name`,`Data_type`,`Default_value`,`Min_value`,`Max_value`,`Parity`,`Is_user_changeable`,`Is_judgement`,`Enum_source`)
                                   SELECT * FROM 
                                        (SELECT 0                         AS `Id`,
                                                `process_method`.`Id`     AS `Process_method_id`,
                                                'Type'                    AS `Name`,
                                                8                         AS `Data_type`,
                                                '2'                       AS `Default_value`,
                                                '0'                       AS `Min_value`,
                                                '2'                       AS `Max_value`,
                                                0                         AS `Parity`,
                                                1                         AS `Is_user_changeable`,
                                                0                         AS `Is_judgement`,
                                                'TemplateMatchNormedType' AS `Enum_source` 
                                                FROM `process_method` WHERE `Type` = 9) AS new_value
                                   WHERE NOT EXISTS (SELECT `Id` FROM `process_parameter` WHERE `Process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 9) AND Name = 'Type') LIMIT 1;"
                );

                                // Adds the 'Percentage' parameter under the same method, using the
                                // same guard pattern as the 'Type' insert and keyed on its own
                                // name, so each parameter is checked separately. Its text default
                                // '80' lies inside the stored range '0' to '100'. Is_judgement is
                                // 1 here and 0 for 'Type', and Parity is 3 here and 0 there. Like
                                // the 'Type' insert, it must run after the method insert, or its
                                // inner SELECT finds no method row.
                                migrationBuilder.Sql(@"INSERT INTO `process_parameter` (`Id`,`Process_method_id`,`Name`,`Data_type`,`Default_value`,`Min_value`,`Max_value`,`Parity`,`Is_user_changeable`,`Is_judgement`,`Enum_source`)
                                   SELECT * FROM 
                                        (SELECT 0                     AS `Id`,
                                                `process_method`.`Id` AS `Process_method_id`,
                                                'Percentage'          AS `Name`,
                                                2                     AS `Data_type`,
                                                '80'                  AS `Default_value`,
                                                '0'                   AS `Min_value`,
                                                '100'                 AS `Max_value`,
                                                3                     AS `Parity`,
                                                1                     AS `Is_user_changeable`,
                                                1                     AS `Is_judgement`,
                                                ''                    AS `Enum_source` 
                                                FROM `process_method` WHERE `Type` = 9) AS new_value
                                   WHERE NOT EXISTS (SELECT `Id` FROM `process_parameter` WHERE `Process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 9) AND Name = 'Percentage') LIMIT 1;"
                );

                                // Repoints the 'Type' values of fiducial steps from a Type 0
                                // method's parameter to the Type 9 method's parameter. The join
                                // against vstep rows whose Is_fiducial is nonzero limits the
                                // update to those steps; value rows of other steps keep their
                                // parameter. Only Process_parameter_id changes, so Value,
                                // Color_id, Is_editable and Details carry over. For example, if
                                // fiducial step 12 has row (12, 5), where 5 is the Type 0 'Type'
                                // parameter, and the new parameter got Id 40, the row becomes (12,
                                // 40).
                                migrationBuilder.Sql(@"UPDATE `process_param_value` to_update
                                   INNER JOIN (SELECT `Id` FROM `vstep` WHERE `Is_fiducial` <> 0) step
                                   ON to_update.`Vstep_id` = step.`Id`
                                   SET to_update.`process_parameter_id` = (SELECT `Id` FROM `process_parameter` WHERE `process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 9) AND `Name` = 'Type')
                                   WHERE to_update.`process_parameter_id` IN (SELECT `Id` FROM `process_parameter` WHERE `process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 0) AND `Name` = 'Type');"
                );

                                // Does the same for 'Percentage'. It is a separate statement
                                // because each SET needs its own target Id from a scalar subquery,
                                // and that subquery must return a single Id. A second 'Percentage'
                                // parameter under another Type 9 method would make MySQL reject
                                // the statement for returning more than one row. Because Vstep_id
                                // and Process_parameter_id form the primary key, the update needs
                                // every fiducial step to have no row yet for the target parameter;
                                // otherwise the pair would no longer be unique.
                                migrationBuilder.Sql(@"UPDATE `process_param_value` to_update
                                   INNER JOIN (SELECT `Id` FROM `vstep` WHERE `Is_fiducial` <> 0) step
                                   ON to_update.`Vstep_id` = step.`Id`
                                   SET to_update.`process_parameter_id` = (SELECT `Id` FROM `process_parameter` WHERE `process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 9) AND `Name` = 'Percentage')
                                   WHERE to_update.`process_parameter_id` IN (SELECT `Id` FROM `process_parameter` WHERE `process_method_id` IN (SELECT `Id` FROM `process_method` WHERE `Type` = 0) AND `Name` = 'Percentage');"
                

            );
        }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }

        /// <summary>
        /// Describes the model state this migration targets, in three passes. The first pass gives
        /// each entity's properties, key, indexes and table. The second gives the relationships.
        /// The third gives the collection navigations on the principal side. Entities are named by
        /// full type-name strings rather than CLR types, so this description does not depend on the
        /// current entity classes. HasColumnName appears where the column name differs from the
        /// property name, for example DefaultPresetId stored as Default_preset_id.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MySQL limits identifiers to 64 characters. The framework uses this annotation to
            // shorten names it generates, such as index and constraint names, so they fit.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 64)
                .HasAnnotation("ProductVersion", "5.0.11");

            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
            {
                // ValueGeneratedOnAdd matches the AUTO_INCREMENT column. The framework leaves Id
                // out of the INSERT and reads back the value the database assigns. Every entity in
                // this model with a single Id key declares it the same way.
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<string>("Conn")
                    .HasMaxLength(200)
                    .HasColumnType("varchar(200)");

                // The int? type makes the default preset optional, matching the nullable
                // Default_preset_id column, so a camera can be stored with no preset.
                b.Property<int?>("DefaultPresetId")
                    .HasColumnType("int")
                    .HasColumnName("Default_preset_id");

                // Name is marked non-Unicode and Conn is not. Both are optional strings, matching
                // their DEFAULT NULL columns.
                b.Property<string>("Name")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.HasKey("Id");

                // This index mirrors the KEY on Default_preset_id in the table script. The
                // framework lists an index for a foreign key when no key already starts with that
                // column.
                b.HasIndex("DefaultPresetId");

                b.ToTable("camera");
            });

            // Every camera setting is a non-nullable double or bool, so each camera_control row
            // carries aperture, exposure, shutter, the three colour gains, overall gain, gamma and
            // both flips. Only Name and Type may be NULL.
            modelBuilder.Entity("GALMEZA.Vision.DB.CameraControl", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<double>("Aperture")
                    .HasColumnType("double");

                b.Property<double>("Exposure")
                    .HasColumnType("double");

                // The bool properties map to tinyint(1) columns, so FlipX and FlipY are written as
                // 0 or 1.
                b.Property<bool>("FlipX")
                    .HasColumnType("tinyint(1)");

                b.Property<bool>("FlipY")
                    .HasColumnType("tinyint(1)");

                b.Property<double>("Gain")
                    .HasColumnType("double");

                b.Property<double>("GainBlue")
                    .HasColumnType("double");

                b.Property<double>("GainGreen")
                    .HasColumnType("double");

                b.Property<double>("GainRed")
                    .HasColumnType("double");

                b.Property<double>("Gamma")
                    .HasColumnType("double");

                b.Property<string>("Name")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.Property<double>("Shutter")
                    .HasColumnType("double");

                b.Property<string>("Type")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.HasKey("Id");

                b.ToTable("camera_control");
            });

            // Red, Green and Blue are byte properties on tinyint unsigned columns. Both sides
            // share the range 0 to 255, so a value such as 255 round-trips unchanged.
            modelBuilder.Entity("GALMEZA.Vision.DB.Color", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<byte>("Blue")
                    .HasColumnType("tinyint unsigned");

                b.Property<byte>("Green")
                    .HasColumnType("tinyint unsigned");

                // Name is the only required text column of color. It is capped at 45 characters,
                // matching its NOT NULL varchar(45).
                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(45)
                    .IsUnicode(false)
                    .HasColumnType("varchar(45)");

                b.Property<byte>("Red")
                    .HasColumnType("tinyint unsigned");

                b.HasKey("Id");

                b.ToTable("color");
            });

            // A coordinate belongs to one search zone through the required SearchZoneId. X and Y
            // always hold a value; R1, R2, ThetaStart and ThetaEnd may be left empty.
            modelBuilder.Entity("GALMEZA.Vision.DB.Coordinate", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                // The double? type lets R1, R2 and both theta columns stay NULL, as DEFAULT NULL
                // allows. X and Y are plain double because their columns are NOT NULL with a table
                // default of 0.
                b.Property<double?>("R1")
                    .HasColumnType("double");

                b.Property<double?>("R2")
                    .HasColumnType("double");

                b.Property<int>("SearchZoneId")
                    .HasColumnType("int")
                    .HasColumnName("Search_zone_id");

                b.Property<double?>("ThetaEnd")
                    .HasColumnType("double")
                    .HasColumnName("Theta_end");

                b.Property<double?>("ThetaStart")
                    .HasColumnType("double")
                    .HasColumnName("Theta_start");

                b.Property<double>("X")
                    .HasColumnType("double");

                b.Property<double>("Y")
                    .HasColumnType("double");

                b.HasKey("Id");

                b.HasIndex("SearchZoneId");

                b.ToTable("coordinate");
            });

            // A preprocess row links one preprocess method to one process, with its own Position
            // and IsEnabled. Both foreign keys are required ints.
            modelBuilder.Entity("GALMEZA.Vision.DB.Preprocess", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<bool>("IsEnabled")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_enabled");

                b.Property<int>("Position")
                    .HasColumnType("int");

                b.Property<int>("PreprocessMethodId")
                    .HasColumnType("int")
                    .HasColumnName("Preprocess_method_id");

                // The column name here and Process_Id in the table script differ only in case.
                // MySQL column names are not case-sensitive, so both name the same column.
                b.Property<int>("ProcessId")
                    .HasColumnType("int")
                    .HasColumnName("Process_id");

                b.HasKey("Id");

                b.HasIndex("PreprocessMethodId");

                b.HasIndex("ProcessId");

                b.ToTable("preprocess");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessMethod", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<int>("Type")
                    .HasColumnType("int");

                b.HasKey("Id");

                b.ToTable("preprocess_method");
            });

            // A preprocess parameter value has no Id of its own. It is identified by the
            // preprocess and the parameter it belongs to, and it can optionally point at a color.
            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParamValue", b =>
            {
                b.Property<int>("PreprocessId")
                    .HasColumnType("int")
                    .HasColumnName("Preprocess_id");

                b.Property<int>("PreprocessParameterId")
                    .HasColumnType("int")
                    .HasColumnName("Preprocess_parameter_id");

                // DataId is stored in the Color_id column. The relationship pass links it to the
                // Color entity, and int? lets a value carry no color.
                b.Property<int?>("DataId")
                    .HasColumnType("int")
                    .HasColumnName("Color_id");

                b.Property<string>("Value")
                    .IsRequired()
                    .HasMaxLength(400)
                    .IsUnicode(false)
                    .HasColumnType("varchar(400)");

                // The composite key allows one value per parameter per preprocess. For example,
                // preprocess 3 can hold a single row for parameter 7; writing another value for
                // that pair must update the existing row.
                b.HasKey("PreprocessId", "PreprocessParameterId");

                // No separate index is listed for PreprocessId because it is the first column of
                // the composite key, and that key already serves lookups by that column.
                b.HasIndex("DataId");

                b.HasIndex("PreprocessParameterId");

                b.ToTable("preprocess_param_value");
            });

            // Parameter definitions store their default, minimum and maximum as text columns. Name
            // and DefaultValue are required; MinValue, MaxValue and EnumSource are optional.
            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParameter", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<int>("DataType")
                    .HasColumnType("int")
                    .HasColumnName("Data_type");

                b.Property<string>("DefaultValue")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Default_value");

                b.Property<string>("EnumSource")
                    .HasMaxLength(64)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Enum_source");

                b.Property<bool>("IsUserChangeable")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_user_changeable");

                b.Property<string>("MaxValue")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Max_value");

                b.Property<string>("MinValue")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Min_value");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                // Parity is a byte on a tinyint unsigned column, so it holds 0 to 255. The seeded
                // process parameters store 0 for 'Type' and 3 for 'Percentage'.
                b.Property<byte>("Parity")
                    .HasColumnType("tinyint unsigned");

                // The property name is spelled PreprocessMethodid, with a lower-case i. HasIndex
                // here and HasForeignKey in the relationship pass use the same spelling, which
                // they must because they refer to the property by name.
                b.Property<int>("PreprocessMethodid")
                    .HasColumnType("int")
                    .HasColumnName("Preprocess_method_id");

                b.HasKey("Id");

                b.HasIndex("PreprocessMethodid");

                b.ToTable("preprocess_parameter");
            });

            // Only an Id and an integer Type are stored. Up finds its seeded method by Type 9
            // rather than by Id because the Id comes from auto-increment and differs between
            // databases.
            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessMethod", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<int>("Type")
                    .HasColumnType("int");

                b.HasKey("Id");

                b.ToTable("process_method");
            });

            // Process parameter values attach to a step (Vstep) rather than to a process. Besides
            // the required Value, each one carries an IsEditable flag and optional Details text.
            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParamValue", b =>
            {
                b.Property<int>("VstepId")
                    .HasColumnType("int")
                    .HasColumnName("Vstep_id");

                b.Property<int>("ProcessParameterId")
                    .HasColumnType("int")
                    .HasColumnName("Process_parameter_id");

                // As with preprocess values, DataId is stored in Color_id and may be NULL.
                b.Property<int?>("DataId")
                    .HasColumnType("int")
                    .HasColumnName("Color_id");

                b.Property<string>("Details")
                    .HasMaxLength(400)
                    .HasColumnType("varchar(400)");

                b.Property<bool>("IsEditable")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_editable");

                b.Property<string>("Value")
                    .IsRequired()
                    .HasMaxLength(400)
                    .IsUnicode(false)
                    .HasColumnType("varchar(400)");

                // The key is the pair VstepId and ProcessParameterId. The updates in Up rewrite
                // ProcessParameterId, so they change the key of every row they touch.
                b.HasKey("VstepId", "ProcessParameterId");

                b.HasIndex("DataId");

                b.HasIndex("ProcessParameterId");

                b.ToTable("process_param_value");
            });

            // Process parameters have the same columns as preprocess parameters plus IsJudgement.
            // The seeded 'Type' row stores IsJudgement as 0 and 'Percentage' stores it as 1.
            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParameter", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<int>("DataType")
                    .HasColumnType("int")
                    .HasColumnName("Data_type");

                b.Property<string>("DefaultValue")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Default_value");

                b.Property<string>("EnumSource")
                    .HasMaxLength(64)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Enum_source");

                b.Property<bool>("IsJudgement")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_judgement");

                b.Property<bool>("IsUserChangeable")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_user_changeable");

                b.Property<string>("MaxValue")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Max_value");

                b.Property<string>("MinValue")
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)")
                    .HasColumnName("Min_value");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.Property<byte>("Parity")
                    .HasColumnType("tinyint unsigned");

                // This is the column the seeded parameter inserts fill with the Id read from
                // process_method.
                b.Property<int>("ProcessMethodId")
                    .HasColumnType("int")
                    .HasColumnName("Process_method_id");

                b.HasKey("Id");

                b.HasIndex("ProcessMethodId");

                b.ToTable("process_parameter");
            });

            // A search zone belongs to a step through the required VstepId. Position, ShapeType
            // and IsEnabled are non-nullable values, and the table defaults ShapeType to 0.
            modelBuilder.Entity("GALMEZA.Vision.DB.SearchZone", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<bool>("IsEnabled")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_enabled");

                b.Property<int>("Position")
                    .HasColumnType("int");

                b.Property<int>("ShapeType")
                    .HasColumnType("int")
                    .HasColumnName("Shape_type");

                b.Property<int>("VstepId")
                    .HasColumnType("int")
                    .HasColumnName("Vstep_id");

                b.HasKey("Id");

                b.HasIndex("VstepId");

                b.ToTable("search_zone");
            });

            // Vmodel rows can form a tree through the nullable VmodelParentId. IsDeleted,
            // CreateDate and Name are required on every row.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<DateTime>("CreateDate")
                    .HasColumnType("datetime")
                    .HasColumnName("Create_date");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_deleted");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                // VmodelParentId is stored in the Vmodel_ref_id column. NULL marks a model with no
                // parent.
                b.Property<int?>("VmodelParentId")
                    .HasColumnType("int")
                    .HasColumnName("Vmodel_ref_id");

                b.HasKey("Id");

                b.HasIndex("VmodelParentId");

                b.ToTable("vmodel");
            });

            // The entity named Vprocess is stored in the table named process, as ToTable below
            // sets. Raw SQL must use process, while model code refers to Vprocess.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                // The camera and camera-control links are nullable, so a process can exist without
                // either. These names differ from the table script's camera_control_Id and
                // camera_Id only in case, which MySQL ignores for columns.
                b.Property<int?>("CameraControlId")
                    .HasColumnType("int")
                    .HasColumnName("Camera_control_id");

                b.Property<int?>("CameraId")
                    .HasColumnType("int")
                    .HasColumnName("Camera_id");

                b.Property<bool>("CaptureEnabled")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Capture_enabled");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.Property<int>("Position")
                    .HasColumnType("int");

                b.Property<int>("ProcessMethodId")
                    .HasColumnType("int")
                    .HasColumnName("Process_method_id");

                b.Property<int>("VmodelId")
                    .HasColumnType("int")
                    .HasColumnName("Vmodel_id");

                b.HasKey("Id");

                b.HasIndex("CameraControlId");

                b.HasIndex("CameraId");

                b.HasIndex("ProcessMethodId");

                b.HasIndex("VmodelId");

                b.ToTable("process");
            });

            // Steps belong to one process and carry IsDeleted and IsFiducial flags. IsFiducial is
            // the flag Up tests when it chooses which parameter values to repoint.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("int");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_deleted");

                b.Property<bool>("IsFiducial")
                    .HasColumnType("tinyint(1)")
                    .HasColumnName("Is_fiducial");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasMaxLength(64)
                    .IsUnicode(false)
                    .HasColumnType("varchar(64)");

                b.Property<int>("Position")
                    .HasColumnType("int");

                b.Property<int>("ProcessId")
                    .HasColumnType("int")
                    .HasColumnName("Process_id");

                b.HasKey("Id");

                b.HasIndex("ProcessId");

                b.ToTable("vstep");
            });

            // The second pass declares each foreign key with its principal, its inverse collection
            // and its delete behavior. The camera's default preset is the one link recorded with
            // DeleteBehavior.Cascade. It is optional because DefaultPresetId is int?.
            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
            {
                b.HasOne("GALMEZA.Vision.DB.CameraControl", "DefaultPreset")
                    .WithMany("DefaultPresetCameras")
                    .HasForeignKey("DefaultPresetId")
                    .OnDelete(DeleteBehavior.Cascade);

                b.Navigation("DefaultPreset");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.Coordinate", b =>
            {
                // IsRequired matches the non-nullable SearchZoneId. NoAction asks for no cascade,
                // and the table's ON DELETE NO ACTION constraint means a search zone's coordinates
                // must be removed before the zone can be deleted.
                b.HasOne("GALMEZA.Vision.DB.SearchZone", "SearchZone")
                    .WithMany("Coordinates")
                    .HasForeignKey("SearchZoneId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("SearchZone");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.Preprocess", b =>
            {
                // A preprocess needs both a method and a process. Neither link cascades, so a
                // method or a process still referenced by preprocess rows cannot be deleted.
                b.HasOne("GALMEZA.Vision.DB.PreprocessMethod", "PreprocessMethod")
                    .WithMany("Preprocesses")
                    .HasForeignKey("PreprocessMethodId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.HasOne("GALMEZA.Vision.DB.Vprocess", "Process")
                    .WithMany("Preprocesses")
                    .HasForeignKey("ProcessId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("PreprocessMethod");

                b.Navigation("Process");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParamValue", b =>
            {
                // The Color link is optional and sets no OnDelete, so the framework's default
                // delete behavior for optional relationships applies. This link and the Vmodel
                // parent link are the two relationships recorded without an OnDelete call.
                b.HasOne("GALMEZA.Vision.DB.Color", "Color")
                    .WithMany("PreprocessParamValues")
                    .HasForeignKey("DataId");

                // The preprocess and parameter links use the two columns of the composite key, so
                // every value row must point at an existing preprocess and an existing parameter.
                b.HasOne("GALMEZA.Vision.DB.Preprocess", "Preprocess")
                    .WithMany("PreprocessParamValues")
                    .HasForeignKey("PreprocessId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.HasOne("GALMEZA.Vision.DB.PreprocessParameter", "PreprocessParameter")
                    .WithMany("PreprocessParamValues")
                    .HasForeignKey("PreprocessParameterId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("Color");

                b.Navigation("Preprocess");

                b.Navigation("PreprocessParameter");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParameter", b =>
            {
                // The parameter's method link uses the PreprocessMethodid spelling declared in the
                // first pass.
                b.HasOne("GALMEZA.Vision.DB.PreprocessMethod", "PreprocessMethod")
                    .WithMany("PreprocessParameters")
                    .HasForeignKey("PreprocessMethodid")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("PreprocessMethod");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParamValue", b =>
            {
                b.HasOne("GALMEZA.Vision.DB.Color", "Color")
                    .WithMany("ProcessParamValues")
                    .HasForeignKey("DataId");

                // The parameter half of the key is required and points into process_parameter.
                // These are the rows the Up updates retarget from the Type 0 parameters to the
                // Type 9 ones.
                b.HasOne("GALMEZA.Vision.DB.ProcessParameter", "ProcessParameter")
                    .WithMany("ProcessParamValues")
                    .HasForeignKey("ProcessParameterId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                // The step half of the key ties each value to a Vstep. NoAction means a step with
                // values cannot be deleted until its values are removed.
                b.HasOne("GALMEZA.Vision.DB.Vstep", "Vstep")
                    .WithMany("ProcessParamValues")
                    .HasForeignKey("VstepId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("Color");

                b.Navigation("ProcessParameter");

                b.Navigation("Vstep");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParameter", b =>
            {
                // Each process parameter belongs to exactly one process method. This is the
                // relationship the seeded inserts fill through Process_method_id.
                b.HasOne("GALMEZA.Vision.DB.ProcessMethod", "ProcessMethod")
                    .WithMany("ProcessParameters")
                    .HasForeignKey("ProcessMethodId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("ProcessMethod");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.SearchZone", b =>
            {
                // The navigation is recorded as VStep, while its foreign key is VstepId and the
                // inverse collection on Vstep is SearchZones.
                b.HasOne("GALMEZA.Vision.DB.Vstep", "VStep")
                    .WithMany("SearchZones")
                    .HasForeignKey("VstepId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("VStep");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
            {
                // The parent link is optional, so a vmodel with a NULL parent is a root. For
                // example, vmodel 5 with Vmodel_ref_id 2 appears in vmodel 2's VmodelChildren.
                b.HasOne("GALMEZA.Vision.DB.Vmodel", "VmodelParent")
                    .WithMany("VmodelChildren")
                    .HasForeignKey("VmodelParentId");

                b.Navigation("VmodelParent");
            });

            // The camera and camera-control links are optional and do not cascade. The method and
            // vmodel links are required, so every process row names a process method and a vmodel.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
            {
                b.HasOne("GALMEZA.Vision.DB.CameraControl", "CameraControl")
                    .WithMany("Processes")
                    .HasForeignKey("CameraControlId")
                    .OnDelete(DeleteBehavior.NoAction);

                b.HasOne("GALMEZA.Vision.DB.Camera", "Camera")
                    .WithMany("Processes")
                    .HasForeignKey("CameraId")
                    .OnDelete(DeleteBehavior.NoAction);

                b.HasOne("GALMEZA.Vision.DB.ProcessMethod", "ProcessMethod")
                    .WithMany("Processes")
                    .HasForeignKey("ProcessMethodId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.HasOne("GALMEZA.Vision.DB.Vmodel", "Vmodel")
                    .WithMany("Processes")
                    .HasForeignKey("VmodelId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("Camera");

                b.Navigation("CameraControl");

                b.Navigation("ProcessMethod");

                b.Navigation("Vmodel");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
            {
                // Every step belongs to one process through the required ProcessId. Deleting a
                // process that still has steps is blocked by the NO ACTION constraint.
                b.HasOne("GALMEZA.Vision.DB.Vprocess", "Process")
                    .WithMany("Vsteps")
                    .HasForeignKey("ProcessId")
                    .OnDelete(DeleteBehavior.NoAction)
                    .IsRequired();

                b.Navigation("Process");
            });

            // The third pass registers the collection side of each relationship declared with
            // WithMany above. Each principal entity lists here the navigations through which it
            // reaches its dependents.
            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
            {
                b.Navigation("Processes");
            });

            // A camera control is reached from two sides: from cameras that use it as their
            // default preset, and from processes that use it directly.
            modelBuilder.Entity("GALMEZA.Vision.DB.CameraControl", b =>
            {
                b.Navigation("DefaultPresetCameras");

                b.Navigation("Processes");
            });

            // A color can be referenced by both preprocess and process parameter values, through
            // their Color_id columns.
            modelBuilder.Entity("GALMEZA.Vision.DB.Color", b =>
            {
                b.Navigation("PreprocessParamValues");

                b.Navigation("ProcessParamValues");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.Preprocess", b =>
            {
                b.Navigation("PreprocessParamValues");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessMethod", b =>
            {
                b.Navigation("Preprocesses");

                b.Navigation("PreprocessParameters");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParameter", b =>
            {
                b.Navigation("PreprocessParamValues");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessMethod", b =>
            {
                b.Navigation("Processes");

                b.Navigation("ProcessParameters");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParameter", b =>
            {
                b.Navigation("ProcessParamValues");
            });

            modelBuilder.Entity("GALMEZA.Vision.DB.SearchZone", b =>
            {
                b.Navigation("Coordinates");
            });

            // A vmodel reaches its processes and its child vmodels. The children collection is the
            // inverse of the optional parent link.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
            {
                b.Navigation("Processes");

                b.Navigation("VmodelChildren");
            });

            // A process reaches its preprocess rows and its steps. The steps in turn hold the
            // parameter values that Up repoints.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
            {
                b.Navigation("Preprocesses");

                b.Navigation("Vsteps");
            });

            // A step reaches its process parameter values and its search zones. The values
            // collection holds the rows that the Up updates change when IsFiducial is set.
            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
            {
                b.Navigation("ProcessParamValues");

                b.Navigation("SearchZones");
            });
#pragma warning restore 612, 618
        }
    }
}
