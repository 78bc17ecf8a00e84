using System;
using System.Collections.Generic;

namespace Solrilor.Utils.Parser
{
    public class ArgumentParser
    {
        public ArgumentParser()
        {
        }

        public ArgumentParser(string assignmentSign)
        {
            AssignmentSign = assignmentSign;
        }

        private string _assignmentSign = "=";
        public string AssignmentSign
        {
            get
            {
                return _assignmentSign;
            }
            private set
            {
                _assignmentSign = value;
            }
        }

        /// <summary>
        /// The iterator is lazy, so arguments are parsed only as they are enumerated.
        /// </summary>
        public IEnumerable<Argument> ParseArguments(string[] args)
        {
            foreach (var arg in args)
            {
                if (arg.Contains(AssignmentSign))
                {
                    var split = arg.Split(new[] { AssignmentSign }, StringSplitOptions.None);
                    // Arguments with more than one sign, such as "a=b=c", are dropped. "a=" yields
                    // an empty value, and an argument without a sign also gets "".
                    if (split.Length == 2)
                        yield return new Argument(split[0], split[1]);
                }
                else
                {
                    yield return new Argument(arg, "");
                }
            }
        }
    }
}
