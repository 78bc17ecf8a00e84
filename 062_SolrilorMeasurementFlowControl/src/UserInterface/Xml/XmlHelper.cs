/*
 * Converts the in-memory task and sequence model into serializable Xml objects. GetXmlSequenceTask
 * copies the task's scalar settings and passes its sequence list to GetXmlSequences, which maps
 * each entry through GetXmlSequence. GetXmlSequence recurses into both Children and RootSequences,
 * so the whole tree below a sequence is copied. Each parameter is stored as a name/value string
 * pair.
 */
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl.UserInterface.Xml
{
    public static class XmlHelper
    {
        public static XmlSequenceTask GetXmlSequenceTask(SequenceTask sequenceTask)
        {
            var xmlSequenceTask = new XmlSequenceTask();

            // Width is not copied, so the result keeps XmlSequenceTask's constructor default of
            // 520.
            xmlSequenceTask.Id = sequenceTask.Id;
            xmlSequenceTask.Name = sequenceTask.Name;
            xmlSequenceTask.Rule = sequenceTask.Rule;
            xmlSequenceTask.IntervalType = sequenceTask.IntervalType;
            xmlSequenceTask.IntervalValue = sequenceTask.IntervalValue;
            xmlSequenceTask.Enabled = sequenceTask.Enabled;
            xmlSequenceTask.RestartTaskOnError = sequenceTask.RestartTaskOnError;
            xmlSequenceTask.Sequences = GetXmlSequences(sequenceTask.Sequences);
            return xmlSequenceTask;
        }

        public static List<XmlSequence> GetXmlSequences(ListWithEvents<AbstractSequence> sequences)
        {
            // Order follows the enumeration of the source list, and an empty list yields an empty
            // result.
            var xmlSequences = new List<XmlSequence>();
            foreach (AbstractSequence sequence in sequences)
            {
                XmlSequence xmlSequence = GetXmlSequence(sequence);
                xmlSequences.Add(xmlSequence);
            }
            return xmlSequences;
        }

        public static XmlSequence GetXmlSequence(AbstractSequence sequence)
        {
            var xmlSequence = new XmlSequence();
            xmlSequence.Id = sequence.Id;
            foreach (string key in sequence.Parameters.Keys)
            {
                SequenceArgument argument = sequence.Parameters[key];
                var xmlArgument = new XmlParameter();
                // The dictionary key becomes the XML name, and SequenceArgument.GetValue supplies
                // the stored text.
                xmlArgument.Name = key;
                xmlArgument.Value = argument.GetValue();
                xmlSequence.Parameters.Add(xmlArgument);
            }

            // Children fill Sequences and root sequences fill RootSequences, each converted
            // recursively in enumeration order.
            foreach (AbstractSequence child in sequence.Children)
            {
                XmlSequence xmlSubsequence = GetXmlSequence(child);
                xmlSequence.Sequences.Add(xmlSubsequence);
            }

            foreach (AbstractSequence rootSequence in sequence.RootSequences)
            {
                XmlSequence xmlRootSequence = GetXmlSequence(rootSequence);
                xmlSequence.RootSequences.Add(xmlRootSequence);
            }
            return xmlSequence;
        }
    }
}
