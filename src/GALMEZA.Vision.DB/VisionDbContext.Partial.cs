/*
 * Adds hand-written relationship and key configuration to the context's model.
 * OnModelCreatingPartial runs three private steps in order, and each returns the context so the
 * next call can be chained. The steps cover required camera and step links, then parent-child and
 * parameter-value links, then the composite keys and links of join-style entities. The
 * ProcessParamValue links to Vstep and ProcessParameter are declared in both the second and the
 * third step, with the same navigations and keys.
 */
using System.Linq.Expressions;
using GALMEZA.Vision.Models;
using Microsoft.EntityFrameworkCore;

namespace GALMEZA.Vision.DB;

public partial class VisionDbContext
{
    partial void OnModelCreatingPartial(ModelBuilder modelBuilder)
        => configureOneToOneRelations(modelBuilder)
            .configureOneToManyRelations(modelBuilder)
            .configureManyToManyRelations(modelBuilder);

    /// <summary>
    /// Despite the method's name, the camera settings links are many-to-one: each settings row
    /// needs one Camera and one CameraControl, and either of those may own many settings rows.
    /// TriggeringSettings is the only true one-to-one here, with its key on the TriggeringSettings
    /// side.
    /// </summary>
    private VisionDbContext configureOneToOneRelations(ModelBuilder modelBuilder)
    {
        //Camera settings
        modelBuilder.Entity<PrimaryCameraSettings>()
        .HasOne(p => p.Camera)
        .WithMany(c => c.PrimaryCameraSettings)
        .HasForeignKey(p => p.CameraId)
        .IsRequired();

        modelBuilder.Entity<PrimaryCameraSettings>()
            .HasOne(p => p.CameraControl)
            .WithMany(cc => cc.PrimaryCameraSettings)
            .HasForeignKey(p => p.CameraControlId)
            .IsRequired();

        modelBuilder.Entity<SecondaryCameraSettings>()
        .HasOne(p => p.Camera)
        .WithMany(c => c.SecondaryCameraSettings)
        .HasForeignKey(p => p.CameraId)
        .IsRequired();

        modelBuilder.Entity<SecondaryCameraSettings>()
            .HasOne(p => p.CameraControl)
            .WithMany(cc => cc.SecondaryCameraSettings)
            .HasForeignKey(p => p.CameraControlId)
            .IsRequired();

        //General
        modelBuilder.Entity<TriggeringSettings>()
            .HasOne(t => t.CameraControl)
            .WithOne(c => c.TriggeringSettings)
            .HasForeignKey<TriggeringSettings>(t => t.CameraControlId)
            .IsRequired();

        // VstepId is required, so a search zone cannot be saved without its step.
        modelBuilder.Entity<SearchZone>()
            .HasOne(sz => sz.VStep)
            .WithMany(vs => vs.SearchZones)
            .HasForeignKey(sz => sz.VstepId)
            .IsRequired();

        return this;
    }

    private VisionDbContext configureOneToManyRelations(ModelBuilder modelBuilder)
    {        //Process Model
        // A self-reference: VmodelParentId is optional, so a root model has no parent, and
        // Restrict stops the database from deleting a parent that still has children.
        modelBuilder.Entity<Vmodel>()
            .HasMany(vm => vm.VmodelChildren)
            .WithOne(vm => vm.VmodelParent)
            .HasForeignKey(vm => vm.VmodelParentId)
            .OnDelete(DeleteBehavior.Restrict)
            .IsRequired(false);

        //Preprocess Parameters
        modelBuilder.Entity<PreprocessParameter>()
            .HasMany(pp => pp.PreprocessParamValues)
            .WithOne(ppv => ppv.PreprocessParameter)
            .HasForeignKey(ppv => ppv.PreprocessParameterId);

        // The same link is declared again in the many-to-many step, so a change to one declaration
        // has to be matched in the other.
        modelBuilder.Entity<ProcessParameter>()
            .HasMany(pp => pp.ProcessParamValues)
            .WithOne(ppv => ppv.ProcessParameter)
            .HasForeignKey(ppv => ppv.ProcessParameterId);

        //Process Results
        modelBuilder.Entity<Vprocess>()
            .HasMany(vp => vp.ProcessResultDetails)
            .WithOne(pr => pr.Process)
            .HasForeignKey(pr => pr.VprocessId)
            .IsRequired(true);

        // Vstep has two relationships to ProcessParamValue, so each one is spelled out with its
        // own navigation pair and key. The result link is optional and the owning link is
        // required.
        modelBuilder.Entity<Vstep>()
            .HasMany(vs => vs.ResultProcessParamValues)
            .WithOne(ppv => ppv.VstepResult)
            .HasForeignKey(ppv => ppv.VstepResultId)
            .IsRequired(false);

        modelBuilder.Entity<Vstep>()
           .HasMany(vs => vs.ProcessParamValues)
           .WithOne(ppv => ppv.Vstep)
           .HasForeignKey(ppv => ppv.VstepId)
           .IsRequired();

        // Cameras to Camera Control
        modelBuilder.Entity<CameraControl>()
            .HasMany(cC => cC.Cameras)
            .WithOne(c => c.CameraControl)
            .HasForeignKey(c => c.CameraControlId);

        return this;
    }

    /// <summary>
    /// The composite keys let a step hold at most one row per result id, and one parameter value
    /// per preprocess-and-parameter pair or step-and-parameter pair.
    /// </summary>
    private VisionDbContext configureManyToManyRelations(ModelBuilder modelBuilder)
    {
        // Vprocess join transient entity tables
        modelBuilder.Entity<StepProcessStateDetails>()
            .HasKey(x => new { x.VstepId, x.ResultId });

        // Vstep join transient entity tables
        modelBuilder.Entity<StepResultStateDetails>()
            .HasKey(x => new { x.VstepId, x.ResultId });
        
        // ===========================================================
        // Vprocess <-> PreprocessParameter <-> PreprocessParamValue
        // ===========================================================

        modelBuilder.Entity<PreprocessParamValue>()
            .HasKey(p => new { p.PreprocessId, p.PreprocessParameterId });

        // HasOne has no navigation here, because PreprocessParamValue carries only PreprocessId
        // and not a Preprocess reference.
        modelBuilder.Entity<PreprocessParamValue>()
            .HasOne<Preprocess>()
            .WithMany(pp => pp.PreprocessParamValues)
            .HasForeignKey(p => p.PreprocessId);

        modelBuilder.Entity<PreprocessParamValue>()
            .HasOne(p => p.PreprocessParameter)
            .WithMany(ppv => ppv.PreprocessParamValues)
            .HasForeignKey(p => p.PreprocessParameterId);

        // ===========================================================
        // Vstep <-> ProcessParameter <-> ProcessParamValue
        // ===========================================================

        modelBuilder.Entity<ProcessParamValue>()
            .HasKey(p => new { p.VstepId, p.ProcessParameterId });

        modelBuilder.Entity<ProcessParamValue>()
            .HasOne(p => p.Vstep)
            .WithMany(vsx => vsx.ProcessParamValues)
            .HasForeignKey(p => p.VstepId);

        modelBuilder.Entity<ProcessParamValue>()
            .HasOne(pp => pp.ProcessParameter)
            .WithMany(ppv => ppv.ProcessParamValues)
            .HasForeignKey(pp => pp.ProcessParameterId);

        // DataId is a nullable int, so the Color link is optional. SelectedEnumValue fills it when
        // a Color is picked.
        modelBuilder.Entity<ProcessParamValue>()
            .HasOne(t => t.Color)
            .WithMany(t => t.ProcessParamValues)
            .HasForeignKey(t => t.DataId);

        return this;
    }
}
