namespace Solrilor.MeasurementFlowControl.Operations
{
    /// <summary>
    /// A line of text in the flow; running it does nothing.
    /// </summary>
    public class CommentSequence : AbstractSequence
    {
        public const string CommentParameter = "comment";

        public CommentSequence()
            : base("comment", Resource.SeqComment)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument comment = AddParameter(CommentParameter, "", new StringConstraint(CommentParameter), true, false);
            comment.LabelText = Resource.Comment;
        }

        public override string RenderParameters()
        {
            return GetParameter(CommentParameter).StringValue;
        }
    }
}
