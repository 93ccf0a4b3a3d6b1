using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace GALMEZA.Vision.DB.Migrations
{
    [DbContext(typeof(VisionDbContext))]
    [Migration("20220928002004_AddedBinningColumnsToCameraControlTable")]
    partial class AddedBinningColumnsToCameraControlTable
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 64)
                .HasAnnotation("ProductVersion", "5.0.11");

            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Conn")
                        .HasMaxLength(200)
                        .HasColumnType("varchar(200)");

                    b.Property<int?>("DefaultPresetId")
                        .HasColumnType("int")
                        .HasColumnName("Default_preset_id");

                    b.Property<string>("Name")
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.HasKey("Id");

                    b.HasIndex("DefaultPresetId");

                    b.ToTable("camera");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.CameraControl", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<double>("Aperture")
                        .HasColumnType("double");

                    b.Property<int>("BinningX")
                        .HasColumnType("int");

                    b.Property<int>("BinningY")
                        .HasColumnType("int");

                    b.Property<double>("Exposure")
                        .HasColumnType("double");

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

            modelBuilder.Entity("GALMEZA.Vision.DB.Color", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<byte>("Blue")
                        .HasColumnType("tinyint unsigned");

                    b.Property<byte>("Green")
                        .HasColumnType("tinyint unsigned");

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

            modelBuilder.Entity("GALMEZA.Vision.DB.Coordinate", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("Position")
                        .HasColumnType("int")
                        .HasColumnName("Position");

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

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingController", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Conn")
                        .IsRequired()
                        .HasMaxLength(45)
                        .IsUnicode(false)
                        .HasColumnType("varchar(45)");

                    b.Property<int>("DeviceCount")
                        .HasColumnType("int")
                        .HasColumnName("Device_count");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.Property<int>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("lighting_controller");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingPattern", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("Address")
                        .HasColumnType("int");

                    b.Property<int>("LightingSceneId")
                        .HasColumnType("int")
                        .HasColumnName("Lighting_scene_Id");

                    b.Property<string>("Pattern")
                        .IsRequired()
                        .HasMaxLength(45)
                        .IsUnicode(false)
                        .HasColumnType("varchar(45)");

                    b.HasKey("Id");

                    b.HasIndex("LightingSceneId");

                    b.ToTable("lighting_pattern");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingScene", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.HasKey("Id");

                    b.ToTable("lighting_scene");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Preprocess", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<bool>("IsEnabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Is_enabled");

                    b.Property<bool>("IsFiducial")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Is_fiducial");

                    b.Property<int>("Position")
                        .HasColumnType("int");

                    b.Property<int>("PreprocessMethodId")
                        .HasColumnType("int")
                        .HasColumnName("Preprocess_method_id");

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

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParamValue", b =>
                {
                    b.Property<int>("PreprocessId")
                        .HasColumnType("int")
                        .HasColumnName("Preprocess_id");

                    b.Property<int>("PreprocessParameterId")
                        .HasColumnType("int")
                        .HasColumnName("Preprocess_parameter_id");

                    b.Property<int?>("DataId")
                        .HasColumnType("int")
                        .HasColumnName("Color_id");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasMaxLength(400)
                        .IsUnicode(false)
                        .HasColumnType("varchar(400)");

                    b.HasKey("PreprocessId", "PreprocessParameterId");

                    b.HasIndex("DataId");

                    b.HasIndex("PreprocessParameterId");

                    b.ToTable("preprocess_param_value");
                });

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

                    b.Property<byte>("Parity")
                        .HasColumnType("tinyint unsigned");

                    b.Property<int>("Position")
                        .HasColumnType("int")
                        .HasColumnName("Position");

                    b.Property<int>("PreprocessMethodid")
                        .HasColumnType("int")
                        .HasColumnName("Preprocess_method_id");

                    b.HasKey("Id");

                    b.HasIndex("PreprocessMethodid");

                    b.ToTable("preprocess_parameter");
                });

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

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParamValue", b =>
                {
                    b.Property<int>("VstepId")
                        .HasColumnType("int")
                        .HasColumnName("Vstep_id");

                    b.Property<int>("ProcessParameterId")
                        .HasColumnType("int")
                        .HasColumnName("Process_parameter_id");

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

                    b.Property<int?>("VstepResultId")
                        .HasColumnType("int")
                        .HasColumnName("Vstep_result_id");

                    b.HasKey("VstepId", "ProcessParameterId");

                    b.HasIndex("DataId");

                    b.HasIndex("ProcessParameterId");

                    b.HasIndex("VstepResultId");

                    b.ToTable("process_param_value");
                });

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

                    b.Property<int>("Position")
                        .HasColumnType("int")
                        .HasColumnName("Position");

                    b.Property<int>("ProcessMethodId")
                        .HasColumnType("int")
                        .HasColumnName("Process_method_id");

                    b.HasKey("Id");

                    b.HasIndex("ProcessMethodId");

                    b.ToTable("process_parameter");
                });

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

            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime")
                        .HasColumnName("Create_date");

                    b.Property<string>("Description")
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)")
                        .HasColumnName("Description");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.Property<int?>("VmodelParentId")
                        .HasColumnType("int")
                        .HasColumnName("Vmodel_ref_id");

                    b.HasKey("Id");

                    b.HasIndex("VmodelParentId");

                    b.ToTable("vmodel");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("CameraControlId")
                        .HasColumnType("int")
                        .HasColumnName("Camera_control_id");

                    b.Property<int?>("CameraId")
                        .HasColumnType("int")
                        .HasColumnName("Camera_id");

                    b.Property<bool>("CaptureEnabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Capture_enabled");

                    b.Property<int?>("LightingControllerId")
                        .HasColumnType("int")
                        .HasColumnName("Lighting_controller_id");

                    b.Property<int?>("LightingSceneId")
                        .HasColumnType("int")
                        .HasColumnName("lighting_scene_id");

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

                    b.HasIndex("LightingControllerId");

                    b.HasIndex("LightingSceneId");

                    b.HasIndex("ProcessMethodId");

                    b.HasIndex("VmodelId");

                    b.ToTable("process");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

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

            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.CameraControl", "DefaultPreset")
                        .WithMany("DefaultPresetCameras")
                        .HasForeignKey("DefaultPresetId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("DefaultPreset");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Coordinate", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.SearchZone", "SearchZone")
                        .WithMany("Coordinates")
                        .HasForeignKey("SearchZoneId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("SearchZone");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingPattern", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.LightingScene", "LightingScene")
                        .WithMany("Presets")
                        .HasForeignKey("LightingSceneId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("LightingScene");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Preprocess", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.PreprocessMethod", "PreprocessMethod")
                        .WithMany("Preprocesses")
                        .HasForeignKey("PreprocessMethodId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("GALMEZA.Vision.DB.Vprocess", "Process")
                        .WithMany("Preprocesses")
                        .HasForeignKey("ProcessId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PreprocessMethod");

                    b.Navigation("Process");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.PreprocessParamValue", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.Color", "Color")
                        .WithMany("PreprocessParamValues")
                        .HasForeignKey("DataId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.Preprocess", "Preprocess")
                        .WithMany("PreprocessParamValues")
                        .HasForeignKey("PreprocessId")
                        .OnDelete(DeleteBehavior.Cascade)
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
                        .HasForeignKey("DataId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.ProcessParameter", "ProcessParameter")
                        .WithMany("ProcessParamValues")
                        .HasForeignKey("ProcessParameterId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("GALMEZA.Vision.DB.Vstep", "Vstep")
                        .WithMany("ProcessParamValues")
                        .HasForeignKey("VstepId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GALMEZA.Vision.DB.Vstep", "VstepResult")
                        .WithMany("ResultProcessParamValues")
                        .HasForeignKey("VstepResultId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Color");

                    b.Navigation("ProcessParameter");

                    b.Navigation("Vstep");

                    b.Navigation("VstepResult");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.ProcessParameter", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.ProcessMethod", "ProcessMethod")
                        .WithMany("ProcessParameters")
                        .HasForeignKey("ProcessMethodId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("ProcessMethod");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.SearchZone", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.Vstep", "VStep")
                        .WithMany("SearchZones")
                        .HasForeignKey("VstepId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VStep");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.Vmodel", "VmodelParent")
                        .WithMany("VmodelChildren")
                        .HasForeignKey("VmodelParentId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("VmodelParent");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.CameraControl", "CameraControl")
                        .WithMany("Processes")
                        .HasForeignKey("CameraControlId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.Camera", "Camera")
                        .WithMany("Processes")
                        .HasForeignKey("CameraId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.LightingController", "LightingController")
                        .WithMany("Processes")
                        .HasForeignKey("LightingControllerId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.LightingScene", "LightingScene")
                        .WithMany("Processes")
                        .HasForeignKey("LightingSceneId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("GALMEZA.Vision.DB.ProcessMethod", "ProcessMethod")
                        .WithMany("Processes")
                        .HasForeignKey("ProcessMethodId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.HasOne("GALMEZA.Vision.DB.Vmodel", "Vmodel")
                        .WithMany("Processes")
                        .HasForeignKey("VmodelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Camera");

                    b.Navigation("CameraControl");

                    b.Navigation("LightingController");

                    b.Navigation("LightingScene");

                    b.Navigation("ProcessMethod");

                    b.Navigation("Vmodel");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
                {
                    b.HasOne("GALMEZA.Vision.DB.Vprocess", "Process")
                        .WithMany("Vsteps")
                        .HasForeignKey("ProcessId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Process");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Camera", b =>
                {
                    b.Navigation("Processes");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.CameraControl", b =>
                {
                    b.Navigation("DefaultPresetCameras");

                    b.Navigation("Processes");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Color", b =>
                {
                    b.Navigation("PreprocessParamValues");

                    b.Navigation("ProcessParamValues");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingController", b =>
                {
                    b.Navigation("Processes");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.LightingScene", b =>
                {
                    b.Navigation("Presets");

                    b.Navigation("Processes");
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

            modelBuilder.Entity("GALMEZA.Vision.DB.Vmodel", b =>
                {
                    b.Navigation("Processes");

                    b.Navigation("VmodelChildren");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vprocess", b =>
                {
                    b.Navigation("Preprocesses");

                    b.Navigation("Vsteps");
                });

            modelBuilder.Entity("GALMEZA.Vision.DB.Vstep", b =>
                {
                    b.Navigation("ProcessParamValues");

                    b.Navigation("ResultProcessParamValues");

                    b.Navigation("SearchZones");
                });
#pragma warning restore 612, 618
        }
    }
}
