using System;
using System.Collections.Generic;
using Solrilor.Utils.Command;
using System.Windows.Forms;

namespace Solrilor.Documentation.Commands
{
    /// <summary>
    /// Base class for element commands. Commands that refer to the same element share an
    /// Identifier, so one can recover the element after another has rebuilt it.
    /// </summary>
    public class ElementCommand : AbstractCommand
    {
        private String _identifier;
        private Object _element;

        public ElementCommand()
        {
        }

        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        public Object Element
        {
            get
            {
                // A null element, for example after its control was disposed, is looked up again
                // from another command in the history that has the same identifier.
                if (_element == null && Stack != null)
                {
                    // find the command with this identifier
                    ICommand command = FindCommand();
                    if (command != null)
                    {
                        // This cast does not fail, because FindCommand only matches ElementCommand
                        // instances.
                        _element = ((ElementCommand)command)._element;
                    }
                }
                return _element;
            }
            protected set
            {
                _element = value;
                // add disposed handler if control is saved
                if (_element != null && _element is Control)
                {
                    ((Control)_element).Disposed += new EventHandler(ElementCommand_Disposed);
                }
                // The identifier is taken from an existing command for the same element, so later
                // commands line up with earlier ones.
                SetIdentifier();
            }
        }

        public override CommandStack Stack
        {
            get { return base.Stack; }
            set
            {
                base.Stack = value;
                // The identifier can only be resolved once the command belongs to a stack, because
                // the lookup searches its history.
                SetIdentifier();
            }
        }

        private void History_ListChanged(object sender, Solrilor.Utils.Collections.ListChangedEventArgs<ICommand> e)
        {
            if (e.ChangeType == Solrilor.Utils.Collections.ChangeType.ItemAdded ||
                e.ChangeType == Solrilor.Utils.Collections.ChangeType.ItemDeleted ||
                e.ChangeType == Solrilor.Utils.Collections.ChangeType.ItemUpdated)
            {
                SetIdentifier();
            }
        }

        /// <summary>
        /// event Handler is used to remove control 
        /// (if element is changed and another ElementCommand is refering on it)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ElementCommand_Disposed(object sender, EventArgs e)
        {
            // When the control is disposed the reference is dropped, so the next Element read
            // fetches a live one from another command.
            Control control = (Control)sender;
            control.Disposed -= new EventHandler(ElementCommand_Disposed);
            _element = null;
        }

        public ICommand FindCommand()
        {
            // Stack must be set here, because this overload does not check it for null.
            ICommand found = Stack.History.Find(command =>
            {
                ElementCommand elementCommand = command as ElementCommand;
                // will return the first command, which has the same identifier AND is not null
                // (if we delete the control in the past, the order of the element is NOT null. (it's a reference to a new control)
                // so we check, if both conditions are true
                if (elementCommand != null && !String.IsNullOrEmpty(Identifier) && elementCommand.Identifier.Equals(Identifier, StringComparison.OrdinalIgnoreCase) && elementCommand._element != null)
                {
                    return true;
                }
                return false;
            });
            
            return found;
        }

        /// <summary>
        /// returns the ElementCommand with the given element
        /// </summary>
        /// <returns></returns>
        public ICommand FindCommand(Object element)
        {
            // check if there's a history
            if (Stack == null || element == null)
                return null;
            // find the command with the given element
            ICommand found = Stack.History.Find(command =>
            {
                ElementCommand elementCommand = command as ElementCommand;
                // Commands without an identifier are skipped, so the search never adopts an empty
                // identifier.
                if (elementCommand != null && element.Equals(elementCommand._element) && !String.IsNullOrEmpty(elementCommand.Identifier))
                {
                    return true;
                }
                return false;
            });

            return found;
        }

        /// <summary>
        /// tries to find the Identifier of the command with the given element.
        /// </summary>
        /// <returns></returns>
        public string FindIdentifier()
        {
            ICommand command = FindCommand(_element);
            if (command != null && command is ElementCommand)
            {
                return ((ElementCommand)command).Identifier;
            }
            return null;
        }

        /// <summary>
        /// Only the first identifier ever set is kept, after that it never changes. If no other
        /// command holds the same element, a new GUID starts a new chain.
        /// </summary>
        public void SetIdentifier()
        {
            // only set indentifier, if identifier is empty and stack has commands
            if (!String.IsNullOrEmpty(Identifier) || Stack == null)
                return;

            // find Identifier
            string identifier = FindIdentifier();

            // if the identifier was found
            if (!String.IsNullOrEmpty(identifier))
            {
                Identifier = identifier;
            }
            // if the identifier is not found
            else
            {
                // set a new identifier
                Identifier = Guid.NewGuid().ToString();
            }
        }

        public override void CanExecuteChanged()
        {
        }

        public override void Execute()
        {
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// Merging returns the incoming command unchanged, so element commands are never combined.
        /// </summary>
        public override ICommand MergeWith(ICommand command)
        {
            return command;
        }

        public override void Dispose()
        {
            if (_element != null && _element is Control)
            {
                ((Control)_element).Disposed -= new EventHandler(ElementCommand_Disposed);
            }
            _element = null;
        }
    }
}
