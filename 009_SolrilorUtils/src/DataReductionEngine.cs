namespace Solrilor.Utils
{
    using System;
    using System.Collections.Generic;

    public class DataReductionEngine
    {
        private int analogMask;

        private int digitalMask;

        private int amin = int.MaxValue;

        private int amax = int.MinValue;

        private double dblMin = double.PositiveInfinity;

        private double dblMax = double.NegativeInfinity;

        private long newTrigSample = 0;

        private int ignore = 0;

        private int cnt = 0;

        private long sum = 0;

        private int dmin = -1;

        private int dmax = 0;

        private double dblSum = 0;

        private DataReductionInfo info;

        public DataReductionEngine(DataReductionType type, int redFactor, long triggerSample, long startSample, int analogMask, int markerMask)
        {
            this.Init(type, redFactor, triggerSample, startSample, analogMask, markerMask);
        }

        /// <summary>
        /// For double samples from sample 0 on: no bits are masked.
        /// </summary>
        public DataReductionEngine(DataReductionType type, int redFactor, long triggerSample) : this(type, redFactor, triggerSample, 0, -1, 0)
        {
        }

        private void Init(DataReductionType type, int redFactor, long triggerSample, long startSample, int analogMask, int digitalMask)
        {
            // Creating DataReductionInfo
            this.info = new DataReductionInfo(type, redFactor);

            this.analogMask = analogMask;
            this.digitalMask = digitalMask;

            if (this.info.Type == DataReductionType.None || this.info.Factor == 1)
            {
                this.newTrigSample = triggerSample - startSample;
                this.ignore = 0;
                return;
            }

            var factor = this.info.Factor;

            var c = triggerSample % factor;
            var trigTmp = (long)Math.Ceiling((double)(startSample - c) / factor) * factor + c;
            this.newTrigSample = (triggerSample - trigTmp) / factor;

            this.ignore = (int)(trigTmp - startSample);
            this.IgnoreSamples = this.ignore;
        }

        /// <summary>
        /// Samples skipped at the start so that the trigger sample starts a group.
        /// </summary>
        public int IgnoreSamples { get; private set; }

        public double EffectiveFactor
        {
            get
            {
                if (this.info.Type == DataReductionType.None || this.info.Factor == 1)
                    return 1;
                if (this.info.Type == DataReductionType.MinMax)
                    return this.info.Factor / 2.0;
                return this.info.Factor;
            }
        }

        public long NewTrigSample
        {
            get
            {
                return this.newTrigSample;
            }
        }

        public DataReductionInfo ReductionInfo
        {
            get
            {
                return this.info;
            }
        }

        public List<int> Reduce(int[] data)
        {
            if (this.info.Type == DataReductionType.None || this.info.Factor == 1)
            {
                return new List<int>(data);
            }

            var inputSize = data.Length;

            var factor = this.info.Factor;

            if (this.ignore < 0)
                this.ignore = 0;

            var result = new List<int>((int)(inputSize / this.EffectiveFactor) + 10);

            switch (this.info.Type)
            {
                case DataReductionType.Skip:
                    {
                        var i = this.cnt + this.ignore;
                        this.ignore = 0;

                        while (i < inputSize)
                        {
                            result.Add(data[i]);

                            i += factor;
                        }

                        this.cnt = i - inputSize;

                        return result;
                    }

                case DataReductionType.Average:
                    {
                        for (var i = this.ignore; i < inputSize; i++)
                        {
                            this.sum += data[i] & this.analogMask;
                            this.cnt++;

                            if (this.cnt == factor)
                            {
                                var avg = (int)(this.sum / factor);

                                result.Add((avg & this.analogMask) | (data[i] & this.digitalMask));

                                this.cnt = 0;
                                this.sum = 0;
                            }
                        }

                        this.ignore = 0;

                        return result;
                    }

                case DataReductionType.MinMax:
                    {
                        for (var i = this.ignore; i < inputSize; i++)
                        {
                            int analog = data[i] & this.analogMask;
                            int digital = data[i] & this.digitalMask;

                            if (analog > this.amax)
                                this.amax = analog;
                            if (analog < this.amin)
                                this.amin = analog;

                            this.dmax |= digital;
                            this.dmin &= digital;
                            this.cnt++;

                            if (this.cnt == factor)
                            {
                                result.Add(this.amin | this.dmin);
                                result.Add(this.amax | this.dmax);

                                this.cnt = 0;
                                this.amin = int.MaxValue;
                                this.amax = int.MinValue;

                                this.dmin = -1;
                                this.dmax = 0;
                            }
                        }

                        this.ignore = 0;

                        return result;
                    }

                default:
                    throw new InvalidOperationException("Wrong DataReductionType.");
            }
        }

        public List<double> Reduce(double[] data)
        {
            if (this.info.Type == DataReductionType.None || this.info.Factor == 1)
                return new List<double>(data);

            var inputSize = data.Length;

            var factor = this.info.Factor;

            if (this.ignore < 0)
                this.ignore = 0;

            var result = new List<double>((int)(inputSize / this.EffectiveFactor) + 10);

            switch (this.info.Type)
            {
                case DataReductionType.Skip:
                    {
                        var i = this.cnt + this.ignore;
                        this.ignore = 0;

                        while (i < inputSize)
                        {
                            result.Add(data[i]);

                            i += factor;
                        }

                        this.cnt = i - inputSize;

                        return result;
                    }

                case DataReductionType.Average:
                    {
                        for (var i = this.ignore; i < inputSize; i++)
                        {
                            this.dblSum += data[i];
                            this.cnt++;

                            if (this.cnt == factor)
                            {
                                result.Add(this.dblSum / factor);

                                this.cnt = 0;
                                this.dblSum = 0;
                            }
                        }

                        this.ignore = 0;

                        return result;
                    }

                case DataReductionType.MinMax:
                    {
                        for (var i = this.ignore; i < inputSize; i++)
                        {
                            var val = data[i];

                            if (val > this.dblMax)
                                this.dblMax = val;
                            if (val < this.dblMin)
                                this.dblMin = val;
                            this.cnt++;

                            if (this.cnt == factor)
                            {
                                result.Add(this.dblMin);
                                result.Add(this.dblMax);

                                this.cnt = 0;
                                this.dblMin = double.PositiveInfinity;
                                this.dblMax = double.NegativeInfinity;
                            }
                        }

                        this.ignore = 0;

                        return result;
                    }

                default:
                    throw new InvalidOperationException("Wrong DataReductionType.");
            }
        }
    }
}
