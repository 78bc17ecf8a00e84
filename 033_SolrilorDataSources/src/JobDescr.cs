/*
 * Parses a comma-separated job string into the designated inputs, the block ranges for each input
 * and the expression files to open, and then answers per-block questions about that job.
 * FromString tries each part against a device pattern and then an identifier pattern. A part that
 * matches neither yields a fresh empty job, which Success reports as false. CheckBlock later maps
 * a block number of one input to a RedInfo using the parsed ranges. The inputs set and the blocks
 * dictionary both use InputDesignationEquality, so lookups, removals and merges compare the four
 * fields by value rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    /// <summary>
    /// A job description is a set of inputs plus a set of block specifications plus a set of options.
    /// Also, optionally, an experiment handle.
    /// </summary>
    public class JobDescr
    {
        /// <summary>
        /// List of files to be opened as datasources when playing the job - used for example for automatic display of FFT of all measured variables
        /// </summary>
        private List<Tpc5FileDef> _exprFiles = new List<Tpc5FileDef>();

        /// <summary>
        /// This set contains all the inputs to be converted and/or layed out in time or frequency,
        /// </summary>
        private Set<InputDesignation> _inputs = new Set<InputDesignation>(new InputDesignationEquality());

        /// <summary>
        /// Specifies all block ranges required for each input.
        /// </summary>
        private Dictionary<InputDesignation, List<BlockSpecification>> _blocks = new Dictionary<InputDesignation, List<BlockSpecification>>(new InputDesignationEquality());

        public JobDescr()
        {

        }

        /// <summary>
        /// Returns the live dictionary, so a caller that adds to it changes this job directly.
        /// </summary>
        public Dictionary<InputDesignation, List<BlockSpecification>> Blocks
        {
            get { return _blocks; }
        }
        public List<Tpc5FileDef> ExprFiles
        {
            get { return _exprFiles; }
        }
        public Set<InputDesignation> Inputs {
            get { return _inputs; }
        }
        /// <summary>
        /// Every failure path in FromString returns a new empty job, so false stands for both an
        /// empty string and an invalid one.
        /// </summary>
        public bool Success
        {
            get { return (Blocks.Count > 0 || ExprFiles.Count > 0 || Inputs.Count > 0); }
        }
        /// <summary>
        /// Looks the input up by value, including MathType, so the same device input under another
        /// calculation type counts as having no specs. Specs are scanned in the order FromString
        /// added them, and the first inclusive range holding the block wins. With ranges 10-20 and
        /// 15-30, block 17 takes the reduction of 10-20, and block 40 falls through to dontSave.
        /// </summary>
        public RedInfo CheckBlock(InputDesignation inp, int block)
        {
            bool hasKey = _blocks.ContainsKey(inp);
            List<BlockSpecification> l;
            //if no key, all blocks are allowed
            if (!_blocks.TryGetValue(inp, out l))
            {                
                // Factor 1 here, against factor 0 in dontSave, is what separates an unrestricted
                // input from a block outside every range.
                return new RedInfo(DataReductionType.NoReduction, 1);
            }
            
            //Otherwise, check if block is contained in a block range
            foreach (var spec in l)
            {
                if (spec.BlkFrom <= block && block <= spec.BlkTo)
                {
                    return new RedInfo(spec.DataReductionType, spec.DataReductionFactor);
                }                
            }
            //Not found
            return RedInfo.dontSave;
        }

        //block specs, dev specs. Can be several specs, separated by ','
        private static readonly Regex regex = new Regex(@"^\s* (?<MathType>[@%])?  (?<dev>[0-9]+)  (?<brd>[A-Z])  (?<inp>[1-8])(\-(?<inp2>[1-8]))?
                            (\[     (?<blk>[0-9]+ (\-[0-9]+)? (: (None|(Skip|Average|Avg|MinMax)[0-9]+))? )    \])?  \s* $", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Regex expr: string contains a valid TPC5 expression (1st char a-z / A-Z / _, a-z / A-Z / _ / 0-9 after)
        /// </summary>
        private static readonly Regex regex2 = new Regex(@"^\s*  (?<expr>[a-zA-Z_][a-zA-Z_0-9]*)    \s* $", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        public static JobDescr FromString(string s, bool IsFFT)
        {
            JobDescr job = new JobDescr();
            if (string.IsNullOrEmpty(s))
            {
                return job;
            }

            string[] jobSpecParts = s.Split(new char[] { ',' });
            foreach (string jsp in jobSpecParts)
            {
                //Check if it's a dev specification
                var regResult = regex.Match(jsp);
                if (regResult.Success)
                {
                    string MathType = regResult.Groups["MathType"].ToString();
                    CalculationType calcTyp;
                    // % always gives AveragingFFT. @ gives AveragingYT, or AvrgFFTListener for an
                    // FFT job. With no prefix the type is FFT for an FFT job and None otherwise.
                    // The type is part of each designation's identity.
                    if (MathType.Equals("@") && !IsFFT)
                    {
                        calcTyp = CalculationType.AveragingYT;
                    }
                    else if (MathType.Equals("%"))
                    {
                        calcTyp = CalculationType.AveragingFFT;
                    }
                    else if (IsFFT && MathType.Equals("@"))
                    {
                        calcTyp = CalculationType.AvrgFFTListener;
                    }
                    else if (IsFFT)
                    {
                        calcTyp = CalculationType.FFT;
                    }
                    else
                    {
                        calcTyp = CalculationType.None;
                    }

                    int dev = int.Parse(regResult.Groups["dev"].ToString());
                    // The pattern ignores case, so the board letter is upper-cased to make "1a1"
                    // and "1A1" the same designation.
                    char brd = char.ToUpperInvariant(regResult.Groups["brd"].ToString()[0]);
                    // Inputs are written from 1 but stored from 0, so "3" becomes index 2.
                    int inp = int.Parse(regResult.Groups["inp"].ToString()) - 1;
                    //If inp2 is specified, all inputs from inp to inp2 are designated
                    string inp2 = regResult.Groups["inp2"].ToString();
                    // Without a second input the range holds a single input. When the second input
                    // is below the first, the loop below adds nothing for this part.
                    int maxinp = (string.IsNullOrEmpty(inp2)) ? inp : int.Parse(inp2) - 1;

                    string blk = regResult.Groups["blk"].ToString();
                    BlockSpecification blocks;
                    if (string.IsNullOrEmpty(blk))
                    {
                        blocks = null;
                    }
                    else
                    {
                        blocks = BlockSpecification.FromString(blk);
                        // A null spec voids the whole job and discards the parts already parsed.
                        if (blocks == null)
                        {
                            return new JobDescr();
                        }
                    }

                    for (int i = inp; i <= maxinp; i++)
                    {
                        var designation = new InputDesignation(dev, brd, i, calcTyp);
                        job._inputs.Add(designation);
                        //Add block spec, if specified
                        if (blocks != null)
                        {

                            List<BlockSpecification> specl;
                            // A designation repeated in a later part reuses its list, so
                            // "1A1[0-9],1A1[20-29]" leaves one input with two specs, which
                            // CheckBlock checks in that order.
                            if (!job._blocks.TryGetValue(designation, out specl))
                            {
                                specl = new List<BlockSpecification>();
                                job._blocks[designation] = specl;
                            }
                            specl.Add(blocks);
                        }
                    }

                }
                else
                {
                    //Add tpc5 variables if it's valid name and a tpc5 file exists
                    regResult = regex2.Match(jsp);
                    // A name that fits the identifier pattern but has no file is skipped without
                    // voiding the job.
                    if (regResult.Success)
                    {
                        string varname = regResult.Groups["expr"].ToString();
                        string f = varname + ".tpc5";
                        // Files are looked up as the name plus .tpc5 in the expr folder under the
                        // current experiment path. The folder is created when absent, even if the
                        // file then turns out not to exist.
                        string path = System.IO.Path.Combine(Experiment.ExperimentHandle.ExperimentPath, "expr");
                        System.IO.Directory.CreateDirectory(path);
                        f = System.IO.Path.Combine(path, f);
                        if (System.IO.File.Exists(f))
                        {
                            //ensure that the variable is registered only once
                            bool already = false;
                            // Compares each registered ChannelName with the name ignoring case.
                            foreach (var m in job._exprFiles)
                            {
                                if (m.ChannelName.ToLowerInvariant() == varname.ToLowerInvariant())
                                {
                                    already = true;
                                    break;
                                }
                            }
                            if (!already)
                                job._exprFiles.Add(new Tpc5FileDef(f, 0, 0, varname, null));
                        }
                    }
                    //Otherwise, the job is invalid
                    else
                    {
                        return new JobDescr();
                    }
                }
            }
            return job;
        }

        #region Functions to remove/merge inputs
        /// <summary>
        /// Matches on device index, board address and input index but not MathType, and stops at
        /// the first match. An input designated under several calculation types therefore loses
        /// only one of them per call. The loop ends before the removal, so the set is not changed
        /// while it is being enumerated.
        /// </summary>
        public void Remove(Input input)
        {
            InputDesignation remove = null;
            foreach (var member in _inputs)
            {
                if (member.DevIx == input.Device.DeviceIndex &&
                    member.Board == input.Board.BoardAddress &&
                    member.InputIx == input.InputIndex)
                {
                    remove = member;
                    break;
                }
            }
            if (remove != null)
            {
                Remove(remove);
            }
        }

        /// <summary>
        /// Removing the specs too means CheckBlock afterwards treats this designation as
        /// unrestricted.
        /// </summary>
        public void Remove(InputDesignation designation)
        {
            _inputs.Remove(designation);
            _blocks.Remove(designation);
        }

        #region Merge Jobs
        /// <summary>
        /// Carries one item with a flag that MergeJobs sets once the item has joined a group, so
        /// that item does not start a group of its own.
        /// </summary>
        class MergeWrapper<T>
        {
            public T merge;
            public bool IsMerged;

            public MergeWrapper(T merge)
            {
                this.merge = merge;
            }
        }

        /// <summary>
        /// Groups inputs whose four fields match and replaces the set with one new InputDesignation
        /// per group. The set already compares by those same fields, so each group holds one member
        /// and the result is a fresh copy of every input. Keys in _blocks stay the old objects but
        /// still match the copies by value.
        /// </summary>
        public void MergeJobs()
        {
            List<MergeWrapper<InputDesignation>> Designations = new List<MergeWrapper<InputDesignation>>();
            List<InputDesignation> reses = new List<InputDesignation>();
            foreach (var designation in Inputs)
            {
                Designations.Add(new MergeWrapper<InputDesignation>(designation));
            }
            foreach (var desn in Designations)
            {
                if (desn is MergeWrapper<InputDesignation>)
                {
                    var input = desn;
                    if (!input.IsMerged)
                    {
                        List<MergeWrapper<InputDesignation>> MergingDesignations = new List<MergeWrapper<InputDesignation>>();
                        // The search includes the wrapper itself, so a group is never empty.
                        var toMerge = Designations.FindAll(item => item.merge.MathType == input.merge.MathType && item.merge.DevIx == input.merge.DevIx
                                    && item.merge.Board == input.merge.Board && item.merge.InputIx == input.merge.InputIx);
                        MergingDesignations.AddRange(toMerge);
                        InputDesignation res = MergeInputs(MergingDesignations);
                        reses.Add(res);
                    }
                }
            }
            // The set is cleared only after every copy is built, because the loop above walks the
            // wrappers rather than the set.
            _inputs.Clear();
            _inputs.AddRange(reses);
        }

        /// <summary>
        /// Copies the first member's fields into a new designation and marks every member as
        /// merged. An empty list gives null.
        /// </summary>
        private InputDesignation MergeInputs(List<MergeWrapper<InputDesignation>> MergingInputs)
        {

            if (MergingInputs.Count == 0)
                return null;

            InputDesignation d = MergingInputs[0].merge;
            InputDesignation res = new InputDesignation(d.DevIx, d.Board, d.InputIx, d.MathType);

            foreach (var input in MergingInputs)
            {
                input.IsMerged = true;
            }
            return res;
        }
        #endregion
        #endregion
    }
}
