using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;

namespace Solrilor.Devices
{
    /// <summary>
    /// Diese ist dazu da das jeder Parameter der von Devices kommt alle wichigeen informationen hat um 
    /// </summary>
    public class ParameterInfo : EquatableDictionary<ParameterInfo>
    {
        #region constructors
        /// <summary>
        /// Can be used for serialization
        /// </summary>
        public ParameterInfo()
            : base()
        {

        }

        /// <summary>
        /// Constructor für das Deserialize 
        /// Wird in Layout schema genutzt
        /// </summary>
        /// <param name="properties"></param>
        public ParameterInfo(IDictionary<string, object> properties)
            :base()
        {
            // The four known keys are added first. Id is stored as its string form so that the Id
            // getter, which reads a string, finds it.
            if (properties.ContainsKey("Id"))
                this.Add("Id", properties["Id"].ToString());
            if (properties.ContainsKey("Type"))
                this.Add("Type", properties["Type"]);
            if (properties.ContainsKey("Access"))
                this.Add("Access", properties["Access"]);
            if (properties.ContainsKey("Unit"))
                this.Add("Unit", properties["Unit"]);

            // The remaining keys are copied after that. Keys already set above are skipped, so
            // each key ends up in the dictionary once.
            foreach (var key in properties.Keys)
            {
                if (!this.ContainsKey(key))
                {
                    this.Add(key, properties[key]);
                }
            }
        }

        /// <summary>
        /// Standard Constructor 
        /// Wird in LinearAdcProccesHandler_40.cs in GetParameter und SetParamater
        /// Wird in LinearAdcDevice_40MEx.cs in SetParameter benutzt 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="access"></param>
        /// <param name="unit"></param>
        /// <param name="properties"></param>
        public ParameterInfo(string id, string type, ParameterAccess access, string unit, Dictionary<string, object> properties)
        {
            // Known keys come from the arguments and are set before the extra properties are
            // copied in.
            this.Add("Id", id);
            this.Add("Type", type);
            this.Add("Access", access);
            this.Add("Unit", unit);

            foreach (var key in properties.Keys)
            {
                this.Add(key, properties[key]);
            }
        }

        // Wird in LinearAdcProccesHandler_40.cs in SetParameter benutzt um ParameterInfo auch ohne 
        // Einheit zu erstellen 
        public ParameterInfo(string id, string type, ParameterAccess access)
            :this(id, type, access, "", new Dictionary<string, object>())
        {

        }
        #endregion
        public string Id
        {
            get { return this.TryGetValue<string>(key: "Id", defaultValue: null); }
            set { this.TrySetValue("Id", value); }
        }

        public string Type
        {
            get { return this.TryGetValue<string>(key: "Type", defaultValue: null); }
            set { this.TrySetValue("Type", value); }
        }

        /// <summary>
        /// This is stored under "ChType", not "ChannelType". A missing value reads as an empty
        /// string, while the other accessors give null.
        /// </summary>
        public string ChannelType
        {
            get { return this.TryGetValue<string>(key: "ChType", defaultValue: ""); }
            set { this.TrySetValue("ChType", value); }
        }

        public string Unit
        {
            get { return this.TryGetValue<string>(key: "Unit", defaultValue: null); }
            set { this.TrySetValue("Unit", value); }
        }

        public ParameterAccess Access
        {
            get { return this.TryGetValue<ParameterAccess>(key: "Access", defaultValue: null); }
            set { this.TrySetValue("Access", value); }
        }

        /// <summary>
        /// Shows the access id with the type if Access is set, otherwise the bare Id, and otherwise
        /// the base text.
        /// </summary>
        public override string ToString()
        {
            if (this.Access != null)
                return Access.Id + ", Type: " + Type;
            else if (this.Id != null)
                return Id;

            return base.ToString();
        }
    }
}
