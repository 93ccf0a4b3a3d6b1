/*
 * Maps a process method to the process_method table and holds its type, the processes that use it
 * and its parameters. Type raises change notification through SetProperty. Parameters exposes
 * ProcessParameters as IParameter. Clone goes through the copy constructor.
 */
namespace GALMEZA.Vision.DB
{
    using System;
    using CommonModels.Interfaces;
    using Extensions;
    using Interfaces;
    using GALMEZA.Vision.Models;
    using MVVM;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;

    [Table( "process_method" )]
    public class ProcessMethod : BindableBase, IVisionMethod<GALMEZA.Vision.Models.ProcessType>, IKeyData, ICloneable
    {
        private ProcessType _type;

        /// <summary>
        /// The parameterless constructor starts both navigation collections empty, so code on a new
        /// instance can add to them without null checks.
        /// </summary>
        public ProcessMethod()
        {
            Processes = new HashSet<Vprocess>();
            ProcessParameters = new HashSet<ProcessParameter>();
        }

        public int Id { get; set; }
        public ProcessType Type
        {
            get { return _type; }
            set
            {
                SetProperty( ref _type, value );
            }
        }

        public virtual ICollection<Vprocess> Processes { get; set; }

        public virtual ICollection<ProcessParameter> ProcessParameters { get; set; }

        #region IParameterParent Members

        /// <summary>
        /// Gets the parameters which belongs to this method instance.
        /// </summary>
        public IEnumerable<IParameter> Parameters => ProcessParameters;

        #endregion

        /// <summary>
        /// Chains to this() so the collections exist. Id is -1 when no index is passed.
        /// </summary>
        public ProcessMethod( ProcessType methodType, int newProcessTypeIdx = -1 ) : this()
        {
            Id = newProcessTypeIdx;
            Type = methodType;
        }

        /// <summary>
        /// Does not chain to this(). If basedOn is null, both collections stay null. Processes is
        /// never filled here.
        /// </summary>
        public ProcessMethod( ProcessMethod basedOn )
        {
            if (basedOn is null)
            {
                return;
            }

            Id = basedOn.Id;
            Type = basedOn.Type;
            // Rebuilds the parameters as a new List from GetCopy, so the copy holds its own list
            // object.
            ProcessParameters = basedOn.ProcessParameters.GetCopy().ToList();
        }

        public object Clone()
        {
            return new ProcessMethod( this );
        }
    }
}
