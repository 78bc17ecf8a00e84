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
                    // Only the first sign splits, so "url=http://h/get?id=5" keeps its value
                    // whole. "a=" yields an empty value, and an argument without a sign also gets "".
                    var split = arg.Split(new[] { AssignmentSign }, 2, StringSplitOptions.None);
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
