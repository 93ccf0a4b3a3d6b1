/*
 * Represents a lighting controller row with a name, a connection string, a controller type and a
 * device count, plus the processes that use it. Id, DeviceCount, Name and Conn are set through
 * BindableBase.SetProperty, while Type is a plain auto-property. Instances come from EF, from a
 * constructor with parameters, or from the copy constructor. Copy overwrites the values of an
 * existing instance.
 */
using GALMEZA.CommonModels;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.MVVM;
using System.Collections.ObjectModel;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("lighting_controller")]
    public class LightingController :
        BindableBase,
        IVisionLightingDeviceDefinition
    {
        private int _id;
        private int _deviceCount;
        private string _name;
        private string _conn;

        public LightingController()
        {
            // Processes starts as an empty collection in every constructor, since the other
            // constructors chain here.
            Processes = new ObservableCollection<Vprocess>();
        }

        public int Id { get => _id; set { SetProperty(ref _id, value); } } //Database first

        [System.ComponentModel.DataAnnotations.Schema.Column("Device_count")]
        public int DeviceCount { get => _deviceCount; set { SetProperty(ref _deviceCount, value); } }

        [System.ComponentModel.DataAnnotations.StringLength(64)]
        public string Name { get => _name; set { SetProperty(ref _name, value); } }

        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Conn { get => _conn; set { SetProperty(ref _conn, value); } }

        //Database first
        public LightingControlType Type { get; set; }

        public virtual ObservableCollection<Vprocess> Processes { get; set; }

        /// <summary>
        /// Id defaults to -1 and is assigned after the other values.
        /// </summary>
        public LightingController(string name, string conn, LightingControlType type, int deviceCount, int lightingCtrlIdx = -1) : this()
        {
            Name = name;
            Conn = conn;
            Type = type;
            DeviceCount = deviceCount;
            Id = lightingCtrlIdx;
        }
        /// <summary>
        /// A null source yields an empty controller; otherwise every value, including Id, is
        /// copied, but Processes stays empty.
        /// </summary>
        public LightingController(LightingController obj) : this()
        {
            if (obj == null)
                return;

            Id = obj.Id;
            Name = obj.Name;
            Conn = obj.Conn;
            Type = obj.Type;
            DeviceCount = obj.DeviceCount;
        }

        /// <summary>
        /// Leaves Id and Processes unchanged and ignores a null source.
        /// </summary>
        public void Copy(LightingController copyFrom)
        {
            if (copyFrom == null)
                return;

            Name = copyFrom.Name;
            Conn = copyFrom.Conn;
            Type = copyFrom.Type;
            DeviceCount = copyFrom.DeviceCount;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2201:Do not raise reserved exception types", Justification = "<Pending>")]
        public object Clone() => new LightingController(this);
    }

}
