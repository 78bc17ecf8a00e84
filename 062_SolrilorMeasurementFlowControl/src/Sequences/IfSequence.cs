/*
 * Runs an If / Else If / Else block. The If's own condition is tried first, then each entry of
 * RootSequences in order, and the first branch whose condition holds has its children executed,
 * which ends the search. An ElseSequence counts as always true, so it must stay last in
 * RootSequences. The editor exchanges the whole branch structure through IfElseData, and
 * ReceiveDataFromConstraintControl rebuilds RootSequences from it.
 */
using System.Collections.Generic;
using Solrilor.MeasurementFlowControl.Logic;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    /// <summary>
    /// If(CONDITION)
    /// Else If()
    /// Else
    /// EndIf()
    /// </summary>
    public class IfSequence : AbstractSequence
    {
        public const string ConditionParameter = "condition";
        public const string SeparateElseParameter = "haselse";

        public IfSequence()
            : base("if", Resource.SeqIfElse)
        {
            RenderPerParameter = false;
            Constraint = new IfElseConstraint("global");
        }

        public override bool IsBlock
        {
            get { return true; }
        }

        public override void Dispose()
        {
            SequenceArgument a = GetParameter(ConditionParameter);

            base.Dispose();
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument a = AddParameter(ConditionParameter, "", new StringConstraint(ConditionParameter));

            // Says whether an else branch exists; ReceiveDataFromConstraintControl keeps this flag
            // and the presence of an ElseSequence in RootSequences in step.
            SequenceArgument hasElse = AddParameter(SeparateElseParameter, false, new BoolConstraint(SeparateElseParameter), false, false);
            hasElse.LabelText = Resource.SeparateElseParameter;
        }

        public override string RenderName()
        {
            return "If";
        }

        public override string RenderParameters()
        {
            SequenceArgument condition = GetParameter(ConditionParameter);

            return condition.StringValue;
        }

        public override string RenderCloseElement()
        {
            return "EndIf";
        }

        public override void Execute(TaskContext context)
        {
            SequenceArgument separateElse = GetParameter(SeparateElseParameter);

            bool fulfilled = false;
            fulfilled = EvaluateCondition(context, this);

            // Else-if and else branches are tried only when the If condition failed; the loop
            // stops at the first branch that ran its children.
            if (!fulfilled)
            {
                for (int i = 0; i < RootSequences.Count; i++)
                {
                    AbstractSequence rs = RootSequences[i];
                    fulfilled = EvaluateCondition(context, rs);
                    if (fulfilled)
                    {
                        break;
                    }
                }
            }

            // When no branch ran and the flag is set, the children of the last root sequence are
            // executed as the else branch.
            if (!fulfilled && separateElse.BoolValue)
            {
                AbstractSequence elseSequence = RootSequences[RootSequences.Count - 1];
                foreach (AbstractSequence child in elseSequence.Children)
                {
                    context.ExectueSequence(child);
                }
            }
        }

        /// <summary>
        /// Returns true only after running the given branch's children, so the result means both
        /// "condition held" and "branch done". An ElseSequence skips evaluation and is treated as
        /// fulfilled.
        /// </summary>
        private bool EvaluateCondition(TaskContext context, AbstractSequence sequence)
        {
            bool fulfilled = false;

            if (sequence is ElseSequence)
            {
                fulfilled = true;
            }
            else
            {
                SequenceArgument condition = sequence.GetParameter(ConditionParameter);

                string conditionFormula = condition.StringValue;

                // An empty formula is reported through ShowError before evaluation is attempted.
                if (string.IsNullOrEmpty(conditionFormula))
                {
                    ShowError(Resource.ConditionCanNotBeEmpty);
                }

                fulfilled = context.EvaluateCondition(context, this, conditionFormula);
            }

            if (fulfilled)
            {
                foreach (AbstractSequence child in sequence.Children)
                {
                    context.ExectueSequence(child);
                }
                return true;
            }

            return false;
        }

        internal override object SendDataToConstraintControl()
        {
            IfElseData data = new IfElseData();
            data.HasElse = GetParameter(SeparateElseParameter).BoolValue;
            data.IfCondition = GetParameter(ConditionParameter).StringValue;

            foreach (AbstractSequence rs in RootSequences)
            {
                if (!(rs is ElseSequence))
                {
                    data.ElseIfConditions.Add(rs.GetParameter(ConditionParameter).StringValue);
                }
            }

            return data;
        }

        internal override void ReceiveDataFromConstraintControl(object value)
        {
            // Example: RootSequences is [ElseIf a, ElseIf b, Else] and data holds one condition
            // "c" with HasElse true. Else is taken out, the list is trimmed to [ElseIf a], its
            // condition becomes "c", and then the same Else instance is re-added, giving [ElseIf
            // c, Else] with the else's children kept.
            IfElseData data = (IfElseData)value;

            ElseSequence elseSeq = RootSequences.Find(item => item is ElseSequence) as ElseSequence;
            if (elseSeq != null)
            {
                RootSequences.Remove(elseSeq);
            }
            // Trims surplus else-if branches from the end, discarding their children; the else was
            // removed first, so it is never trimmed.
            while (data.ElseIfConditions.Count < RootSequences.Count)
            {
                RootSequences.RemoveAt(RootSequences.Count - 1);
            }

            for (int i = 0; i < data.ElseIfConditions.Count; i++)
            {
                string condition = data.ElseIfConditions[i];
                ElseIfSequence eis = null;
                // Existing branches are reused in place so their children survive; extra
                // conditions get new ElseIfSequence instances.
                if (i < RootSequences.Count)
                {
                    eis = RootSequences[i] as ElseIfSequence;
                }
                else
                {
                    eis = new ElseIfSequence();
                    RootSequences.Add(eis);
                }

                eis.SetParameter(ConditionParameter, condition);
            }

            SetParameter(ConditionParameter, data.IfCondition);
            SetParameter(SeparateElseParameter, data.HasElse);
            // Appending after the else-ifs keeps the else last, which Execute relies on.
            if (data.HasElse)
            {
                if (elseSeq == null)
                {
                    elseSeq = new ElseSequence();
                }
                RootSequences.Add(elseSeq);
            }
        }
    }

    /// <summary>
    /// Transfer object between IfSequence and its editor control; ElseIfConditions leaves out the
    /// else branch, whose presence is carried by HasElse.
    /// </summary>
    public class IfElseData
    {
        public IfElseData()
        {
            ElseIfConditions = new List<string>();
            HasElse = false;
        }

        public string IfCondition { get; set; }
        public List<string> ElseIfConditions { get; set; }
        public bool HasElse { get; set; }

    }

}
