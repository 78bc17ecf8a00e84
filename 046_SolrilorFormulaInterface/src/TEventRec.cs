/*
 * Pairs an event name with its parameter text. Both are fixed when the object is built.
 */
namespace Solrilor.FormulaInterface
{
    public class TEventRec
    {

        public string EventName { get; private set; } = "";
        public string Parameters { get; private set; } = "";


        public TEventRec(string eventName, string parameters)
        {
            EventName = eventName;
            Parameters = parameters;
        }

        /// <summary>
        /// XOR of the two string hashes means that swapping name and parameters gives the same
        /// hash. A null name or null parameters makes this call throw.
        /// </summary>
        public override int GetHashCode()
        {
            int hashEvent = EventName.GetHashCode();
            int hashParam = Parameters.GetHashCode();
            return (hashEvent ^ hashParam);
        }

        public override string ToString()
        {
            // Joins the two parts with a hyphen, so ("Click", "x") gives "Click-x".
            return EventName + "-" + Parameters;
        }
    }
}
