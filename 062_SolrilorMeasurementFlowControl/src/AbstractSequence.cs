/*
 * Serves as the base for every block in a measurement flow. It holds an identity, display geometry
 * and colors, a keyed set of SequenceArgument parameters, and two nested lists, RootSequences and
 * Children. Adding to or removing from either list goes through SetupSequences, which points each
 * item's Parent at this instance or clears it, and IsDescendant and IsNeighbour rely on that
 * Parent chain. Derived blocks declare their parameters in InitializeDefaultParameters via
 * AddParameter, then read them back through GetParameter, TryGetParameter or IsEmptyParameter.
 * Failures are reported by throwing SequenceException, and Clone rebuilds a block from its runtime
 * type.
 */
using System;
using System.Drawing;
using Solrilor.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.Utils.Collections;
using System.Linq.Expressions;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.Utils.Win32;
using Solrilor.FormulaEditor;
using Solrilor.MeasurementFlowControl.Actions;
using Solrilor.MeasurementFlowControl.Events;
using Solrilor.MeasurementFlowControl.Logic;
using Solrilor.MeasurementFlowControl.Operations;
using Solrilor.MeasurementFlowControl.Repeats;
using Solrilor.MeasurementFlowControl.Sequences;

namespace Solrilor.MeasurementFlowControl
{
    public abstract class AbstractSequence : IDisposable, ICloneable
    {
        /// <summary>
        /// Every construction path runs through here, so both lists are subscribed before anything
        /// can be added to them. InitializeDefaultParameters is virtual and called from this
        /// constructor, so an override runs before the derived constructor's own body and cannot
        /// rely on fields that body sets. Clone reaches this chain through
        /// Activator.CreateInstance, which needs a public parameterless constructor on the concrete
        /// type.
        /// </summary>
        private AbstractSequence()
        {
            _children.SuspendableListChanged += new EventHandler<ListChangedEventArgs<AbstractSequence>>(Children_ListChanged);
            _rootSequences.SuspendableListChanged += RootSequences_ListChanged;

            InitializeDefaultParameters();
            TextAlignment = ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Id and Name are set after the private constructor has already run
        /// InitializeDefaultParameters, so default parameters cannot read them.
        /// </summary>
        public AbstractSequence(string id, string name) : this()
        {
            this.Id = id;
            this.Name = name;
        }

        public SequenceManager SequenceManager { get; internal set; }

        #region Parameters and properties

        private string _id;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        #region IsBlock, IsLoop

        public virtual bool IsBlock
        {
            get { return false; }
        }

        public virtual bool IsLoop
        {
            get { return false; }
        }

        #endregion
        #region Name

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        /// <summary>
        /// Kept in step with list membership by SetupSequences; the setter is public, so assigning
        /// it directly does not move the item between lists.
        /// </summary>
        private AbstractSequence _parent;
        public AbstractSequence Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }


        #region RootSequences, Children, Parameters

        private ListWithEvents<AbstractSequence> _rootSequences = new ListWithEvents<AbstractSequence>();
        public ListWithEvents<AbstractSequence> RootSequences
        {
            get { return _rootSequences; }
            private set { _rootSequences = value; }
        }

        /// <summary>
        /// True only when this block sits in its parent's RootSequences; a block in the parent's
        /// Children gives false, as does one with no parent.
        /// </summary>
        public bool IsRootSequence
        {
            get { return Parent != null && Parent.RootSequences.Contains(this); }
        }

        ListWithEvents<AbstractSequence> _children = new ListWithEvents<AbstractSequence>();
        public ListWithEvents<AbstractSequence> Children
        {
            get { return _children; }
            private set { _children = value; }
        }

        /// <summary>
        /// Keyed by parameter name; each derived block fills it in InitializeDefaultParameters, and
        /// Clone relies on a fresh instance having the same keys.
        /// </summary>
        private DictionaryWithEvents<string, SequenceArgument> _parameters = new DictionaryWithEvents<string, SequenceArgument>();
        public DictionaryWithEvents<string, SequenceArgument> Parameters
        {
            get { return _parameters; }
            set { _parameters = value;
            }
        }

        #endregion
        #region Bounds of Rectangle
        private RectangleF _boundsOfEditButton;
        public RectangleF BoundsOfEditButton
        {
            get { return _boundsOfEditButton; }
            set { _boundsOfEditButton = value; }
        }

        private RectangleF _boundsOfText;
        public RectangleF BoundsOfText
        {
            get { return _boundsOfText; }
            set { _boundsOfText = value; }
        }

        private RectangleF _boundsOfConstraintControl;
        public RectangleF BoundsOfConstraintControl
        {
            get { return _boundsOfConstraintControl; }
            set { _boundsOfConstraintControl = value; }
        }

        //Property um einen Fehlertext auszugeben (insbes. bei Calcull-Blcoks)
        public RectangleF BoundsOfErrorText { get; set; }
        public RectangleF BoundsOfErrorInfoText { get; set; }
        public RectangleF BoundsOfRestartTaskButton { get; set; }

        /// <summary>
        /// Takes X, Y and width from the text area and stacks the heights of the text, constraint
        /// control, error text, error info and restart button; for example, text 20, constraint 30
        /// and the rest 0 give a height of 50.
        /// </summary>
        public RectangleF Bounds
        {
            get { return new RectangleF(BoundsOfText.X, BoundsOfText.Y, BoundsOfText.Width, BoundsOfText.Height + BoundsOfConstraintControl.Height + BoundsOfErrorText.Height + BoundsOfErrorInfoText.Height + BoundsOfRestartTaskButton.Height); }
        }

        private RectangleF _boundsOfCloseElement;
        public RectangleF BoundsOfCloseElement
        {
            get { return _boundsOfCloseElement; }
            internal set { _boundsOfCloseElement = value; }
        }
        #endregion
        #region Text Properties

        private Color _textColor = Color.Black;
        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        private Color _borderColor = Color.Gray;
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        private Color _backgroundColor = Color.FromArgb(255, 240, 240, 240);
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        private bool _visibleForDragDrop = true;
        public bool VisibleForDragDrop
        {
            get { return _visibleForDragDrop; }
            // The setter stores the assigned value, so the property can be switched either way.
            set { _visibleForDragDrop = value; }
        }

        public ContentAlignment TextAlignment { get; set; }

        private bool _renderPerParameter = true;
        public bool RenderPerParameter
        {
            get { return _renderPerParameter; }
            set { _renderPerParameter = value; }
        }
        #endregion
        #region Constriants

        private Constraint _constraint = null;

        public Constraint Constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public virtual bool ShowStatusBar
        {
            get { return false; }
        }

        public virtual bool IsExternalSequence
        {
            get { return false; }
        }

        #endregion
        #region Enabled
        private bool _enabled = true;
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        #endregion
        #endregion

        private void Children_ListChanged(object sender, ListChangedEventArgs<AbstractSequence> e)
        {
            SetupSequences(e);
        }

        private void RootSequences_ListChanged(object sender, ListChangedEventArgs<AbstractSequence> e)
        {
            SetupSequences(e);
        }

        /// <summary>
        /// Items added to either list get this block as Parent and removed items get null, for
        /// single items and ranges alike, including changes made while the list was locked; any
        /// other change type leaves Parent untouched.
        /// </summary>
        private void SetupSequences(ListChangedEventArgs<AbstractSequence> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                case ChangeType.AddItemRange:
                case ChangeType.ItemsAddedWhileLocked:
                    foreach (AbstractSequence tmpSequence in e.Items)
                    {
                        tmpSequence.Parent = this;
                    }
                    break;
                case ChangeType.ItemRemoved:
                case ChangeType.RemoveItemRange:
                case ChangeType.ItemsRemovedWhileLocked:
                    foreach (AbstractSequence tmpSequence in e.Items)
                    {
                        tmpSequence.Parent = null;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removal works because a new delegate for the same method and target compares equal to
        /// the one added in the constructor.
        /// </summary>
        public virtual void Dispose()
        {
            _children.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<AbstractSequence>>(Children_ListChanged);
            _rootSequences.SuspendableListChanged -= RootSequences_ListChanged;
        }

        /// <summary>
        /// Returns the passed area unchanged; blocks that need a different text area override this.
        /// </summary>
        internal virtual RectangleF CalculateTextBounds(Graphics g, RectangleF bounds, Font font)
        {
            return bounds;
        }

        protected virtual void InitializeDefaultParameters()
        {

        }

        /// <summary>
        /// Creates a fresh instance of the runtime type, so its InitializeDefaultParameters has
        /// already added the parameter keys and their constraints. Only the Value of each copied
        /// argument is then written into the matching key, leaving the new instance's constraints
        /// and flags in place. Each root sequence is cloned recursively, and adding it to the
        /// copy's RootSequences sets its Parent to the copy.
        /// </summary>
        public virtual object Clone()
        {
            Type type = this.GetType();
            AbstractSequence clonedObject = (AbstractSequence)Activator.CreateInstance(type);
            var clonedParameter = DeepCopyByExpressionTrees.DeepCopyByExpressionTree<Solrilor.Utils.Collections.DictionaryWithEvents<string, SequenceArgument>>(Parameters, null);
            foreach (string key in clonedParameter.Keys)
            {
                clonedObject.Parameters[key].Value = clonedParameter[key].Value;
            }

            foreach (AbstractSequence sequence in RootSequences)
            {
                clonedObject.RootSequences.Add((AbstractSequence)sequence.Clone());
            }

            return clonedObject;
        }

        /// <summary>
        /// Always throws, with an empty message and the third argument false, so the method never
        /// returns and the running block is ended by whatever catches SequenceException.
        /// </summary>
        public void AbortWithoutShowingError()
        {
            throw new SequenceException("", this, false);
        }

        /// <summary>
        /// Always throws a SequenceException carrying the message and this block; the method itself
        /// displays nothing.
        /// </summary>
        public void ShowError(string message)
        {
            throw new SequenceException(message, this);
        }

        #region Methods

        public virtual void Execute(TaskContext context)
        {

        }

        public virtual void BeforeTaskBegin(TaskContext context)
        { }

        public virtual void AfterTaskFinished(TaskContext context)
        { }

        /// <summary>
        /// Combines the name with RenderParameters: a name of Wait with parameter text 5 s gives
        /// Wait [5 s], while a null or empty parameter text gives just the name.
        /// </summary>
        public virtual string RenderText()
        {
            string result = RenderParameters();
            string text = "";
            if (!string.IsNullOrEmpty(result))
            {
                text = String.Format("{0} [{1}]", RenderName(), result);
            }
            else
            {
                text = RenderName();
            }

            return text;
        }

        public virtual string RenderName()
        {
            return Name;
        }

        public virtual string RenderParameters()
        {
            return null;
        }

        public virtual string RenderCloseElement()
        {
            return null;
        }

        /// <summary>
        /// Looks both blocks up in the parent's Children when this block has a parent, otherwise in
        /// the passed list. It returns true only when both are found one index apart: indices 3 and
        /// 4 give true, while 3 and 5 or a missing item give false.
        /// </summary>
        public bool IsNeighbour(AbstractSequence item, ListWithEvents<AbstractSequence> rootSequence)
        {
            //Pruefen ob direkte Nachbarn (oberhalb oder unterhalb), denn Reihenfolge der Prueffunktion wichtig,
            //sieht so aus als wuerde sonst der einzufuegende Block ein Element weiter-springen
            ListWithEvents<AbstractSequence> sequences = rootSequence;
            if (this.Parent != null)
                sequences = this.Parent.Children;

            int tmpIndex = sequences.IndexOf(this);
            int tmpItemIndex = sequences.IndexOf(item);
            return tmpIndex != -1 && tmpItemIndex != -1 && Math.Abs(tmpItemIndex - tmpIndex) == 1;
        }
        #endregion

        #region Parameter-Methods
        protected SequenceArgument AddParameter(string paramName, SequenceArgument argument, Constraint constraint)
        {
            return AddParameter(paramName, argument, constraint, false);
        }

        protected SequenceArgument AddParameter(string paramName, SequenceArgument argument, Constraint constraint, bool isOptional)
        {
            return AddParameter(paramName, argument, constraint, isOptional, true);
        }

        /// <summary>
        /// An existing entry under the name is replaced by the new argument rather than updated,
        /// and the constraint and both flags are then set on the stored object. The shorter
        /// overloads default to required and validated.
        /// </summary>
        protected SequenceArgument AddParameter(string paramName, SequenceArgument argument, Constraint constraint, bool isOptional, bool validate)
        {
            if (_parameters.ContainsKey(paramName))
            {
                _parameters[paramName] = argument;
            }
            else
            {
                _parameters.Add(paramName, argument);
            }
            SequenceArgument newArg = _parameters[paramName];
            newArg.Constraint = constraint;
            newArg.IsOptional = isOptional;
            newArg.Validate = validate;

            return newArg;
        }

        public bool TryGetParameter(string paramName, out SequenceArgument argument)
        {
            if (_parameters.ContainsKey(paramName))
            {
                argument = _parameters[paramName];
                return true;
            }
            else
            {
                argument = null;
                return false;
            }
        }

        public bool IsEmptyParameter(string paramName)
        {
            string value;
            return IsEmptyParameter(paramName, out value);
        }

        /// <summary>
        /// Prüft ob ein übergebener SequenceParameter gefüllt oder leer ist. Wird ein gefüllter Parameter übergeben, so wird die value auch zurückgegeben (wichtig bei globalen und "@variables"-Parametern)
        /// </summary>
        /// <returns>Ob der übergebene Parameter gefüllt / leer ist.</returns>
        public bool IsEmptyParameter(string paramName, out string value)
        {
            // Indexes directly and expects the name to be present; GetParameter is the checked
            // route. A Value that is null or whose text is empty counts as empty and yields a null
            // value, while a Value of 0 renders as 0 and counts as filled.
            SequenceArgument arg = _parameters[paramName];
            bool isEmpty = (arg.Value == null || string.IsNullOrEmpty(arg.Value.ToString()));
            value = (!isEmpty) ? arg.Value.ToString() : null;
            return isEmpty;
        }

        public bool HasParameter(string paramName)
        {
            return _parameters.ContainsKey(paramName);
        }

        /// <summary>
        /// Only the Value is copied into the stored argument, so its constraint, optional and
        /// validate flags stay as AddParameter set them. An unknown name throws with the
        /// ParameterValueMissing text.
        /// </summary>
        public virtual void SetParameter(string paramName, SequenceArgument argument)
        {
            if (!HasParameter(paramName))
            {
                string message = String.Format(Resource.ParameterValueMissing, paramName);
                throw new SequenceException(message, this);
            }
            _parameters[paramName].Value = argument.Value;
        }

        public SequenceArgument GetParameter(string paramName)
        {
            string message = String.Format(Resource.ParameterValueMissing, paramName);
            return GetParameter(paramName, message);
        }

        /// <summary>
        /// Throws a SequenceException with the given text when the name is absent, so callers never
        /// receive null.
        /// </summary>
        public SequenceArgument GetParameter(string paramName, string errorMessageIfFailing)
        {
            SequenceArgument result;
            if (!TryGetParameter(paramName, out result))
            {
                throw new SequenceException(errorMessageIfFailing, this);
            }

            return result;
        }
        #endregion

        internal virtual object SendDataToConstraintControl()
        {
            return null;
        }

        internal virtual void ReceiveDataFromConstraintControl(object value)
        {
        }

        internal virtual void AfterParametersChanged()
        {
        }

        /// <summary>
        /// Walks up from this block's parent and returns true when the given block is found among
        /// its ancestors, so a.IsDescendant(b) asks whether a lies under b. Passing this block
        /// itself or null gives false.
        /// </summary>
        internal bool IsDescendant(AbstractSequence sequence)
        {
            if (this.Equals(sequence))
                return false;
            return IsDescendant(sequence, this.Parent);
        }

        private bool IsDescendant(AbstractSequence sequence, AbstractSequence parentSequence)
        {
            if (sequence == null || parentSequence == null) return false;
            if (parentSequence != null)
            {
                if (parentSequence.Equals(sequence))
                {
                    return true;
                }
                else
                {
                    return IsDescendant(sequence, parentSequence.Parent);
                }
            }
            return false;
        }

    }
}
