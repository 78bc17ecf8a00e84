namespace Solrilor.SGA2
{
    /// <summary>
    /// A serial port in the port list, with the identification its SGA2 answered.
    /// </summary>
    public class SerialItem
    {
        public SerialItem(string comPort, string description)
        {
            ComPort = comPort;
            Description = description;
        }

        public string ComPort { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// True for the port the settings name; the list is not rescanned then.
        /// </summary>
        public bool FixedComPort { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? ComPort : string.Format("{0} ({1})", ComPort, Description);
        }
    }
}
