/*
 * A dialog for editing a list of formula strings and marking at most one of them active, or none.
 * The table holds the none radio panel in row 0 and one formula line per row below it, with a
 * remove button in column 0. _formulaLines and _removeButtons stay index-aligned, so entry i sits
 * in row i + 1, and the add button sits one row below the last line. OK copies the non-empty
 * formulas back into the list behind Formulas and recomputes ActiveFormula. SetExternElements
 * hands the display elements to existing lines and keeps them for lines added later.
 */
using Solrilor.Utils.Win32.Dialog;
using System;
// ReSharper disable UnusedMember.Global
// ReSharper restore UnusedMember.Global
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Plots.UserInterface;

namespace Solrilor.Plots
{
   /// <exclude/>
    public  partial class CurveScaler : Form
   {
      private List<string> _list = new List<string>() ; 
      private IExternDisplayElements _externDisplayElements ;
      private List<System.Windows.Forms.Button> _removeButtons = new List<System.Windows.Forms.Button>();
      private List<FormulaLine> _formulaLines = new List<FormulaLine>();
      private int _activeFormula;

      /// <exclude/>
      public CurveScaler()
      {
         InitializeComponent() ;

         // The designer's first line and its placeholder button seed both lists at index 0, which
         // matches row 1. dummyButton has no Click handler, so the first line is not removed
         // through a remove button.
         _removeButtons.Add(dummyButton);
         _formulaLines.Add(formulaLine1);
         // The line radio buttons sit in separate controls, so SetCheckedState makes the selection
         // exclusive by hand instead of relying on a shared container.
         formulaLine1.RadioButtonClick += line_RadioButtonClick;

         rbNone.Checked = true;
         // Starts with nothing active: with rbNone as sender, SetCheckedState clears
         // IsActiveFormula on every line.
         SetCheckedState(rbNone);
      }

      /// <exclude/>
      public void SetExternElements(IExternDisplayElements externDisplay)
      {
         _externDisplayElements = externDisplay;
         foreach (FormulaLine line in _formulaLines)
         {
            line.ExternDisplayElements = externDisplay;
         }
      }
      /// <exclude/>
      public List<string> Formulas
      {
         set
         {
            // Keeps the caller's reference, so btOK_Click later clears and refills this same list
            // object.
            _list = value;

            if (_list != null)
            {
               for (int i = 0; i < _list.Count; i++)
               {
                  FormulaLine line;
                  if (i == 0)
                     line = _formulaLines[i];
                  else
                  {
                     line = AddNewFormulaLine();                     
                  }
                  line.Formula = _list[i];
               }
            }
         }
         get
         {
            return _list;
         }
      }

      /// <exclude/>
      public int ActiveFormula
      {
         set
         {
            // Only an index inside the current formula list selects a line. Anything else,
            // including -1 or a null list, stores -1 and falls back to the none choice.
            if (_list != null && value >= 0 && value < _list.Count)
            {
               _activeFormula = value;
               _formulaLines[_activeFormula].IsActiveFormula = true; 
               rbNone.Checked = false;
            }
            else
            {
               _activeFormula = -1;
               rbNone.Checked = true;
            }
         }
         get
         {
            return _activeFormula;
         }
      }

      #region eventhandler

      private void btOK_Click(object sender, EventArgs e)
      {            
         // Any line flagged with an error aborts with a warning before the list is touched and
         // without setting DialogResult, so the dialog stays open.
         foreach (FormulaLine errLine in _formulaLines)
         {
            if (errLine.Error)
            {
               MsgBox.Show(ResUIPlot.FormulaError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
            }
         }
         if (_list == null)
         {
            _list = new List<string>();
         }
         // Refills the list in place, so a caller that supplied it through Formulas sees the new
         // content on the same object.
         _list.Clear();
         int i = 0;
         int newActiveFormulaIndex = -1;
         foreach (FormulaLine line in _formulaLines)
         {
            // Empty formulas are dropped, and i counts only the kept ones, so the active index
            // points into _list. For formulas "a", "" and "b" with the third one active, _list
            // becomes ["a", "b"] and the index is 1.
            if (!string.IsNullOrEmpty(line.Formula))
            {
               _list.Add(line.Formula);
               if (line.IsActiveFormula)
               {
                  newActiveFormulaIndex = i;
               }
               i++;
            }
         }
         // Goes through the setter, so -1, meaning no kept line was active, checks rbNone.
         ActiveFormula = newActiveFormulaIndex;

         DialogResult = DialogResult.OK;
      }

      private void btAddFormula_Click(object sender, EventArgs e)
      {
         AddNewFormulaLine();
      }

      private FormulaLine AddNewFormulaLine()
      {
         // add row
         tblFormulas.SuspendLayout();
         // The new AutoSize row makes room for the add button, which moves down one row.
         tblFormulas.RowCount++;
         tblFormulas.RowStyles.Add(new RowStyle(SizeType.AutoSize));

         // The add button's current row becomes the new line's row, and the button itself then
         // moves one row down.
         int newIdx = tblFormulas.GetCellPosition(btAddFormula).Row;      // Position of new line
         //shift addButton to an additional row         
         tblFormulas.SetRow(btAddFormula, newIdx + 1);

         System.Windows.Forms.Button btnRemove = new System.Windows.Forms.Button
                            {
                               Anchor = AnchorStyles.Top | AnchorStyles.Left,
                               BackgroundImage = ResUIPlot.remove,
                               BackgroundImageLayout = ImageLayout.Center,
                               FlatStyle = FlatStyle.Popup,
                               Size = new Size(20, 20),
                               UseVisualStyleBackColor = true
                            };
         btnRemove.Click += btnRemove_Click;                                  

         //add buttonElement to table
         tblFormulas.Controls.Add(btnRemove, 0, newIdx);

         // Appended together with the line below, so both lists keep the same index for the same
         // row.
         _removeButtons.Add(btnRemove);

         //new formulaLine "clone" of formulaLine1
         FormulaLine line = new FormulaLine
                            {
                               ExternDisplayElements = _externDisplayElements,
                               Size = new Size(325, 28),
                               Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                            };
         line.RadioButtonClick += line_RadioButtonClick;

        
         //add new line to table
         tblFormulas.Controls.Add(line, 1, newIdx);
         //keep track
         _formulaLines.Add(line);

         tblFormulas.ResumeLayout();

         tblFormulas.PerformLayout();         

         return line;
      }

      private void line_RadioButtonClick(object sender, EventArgs e)
      {
         SetCheckedState(sender);
      }

      /// <summary>
      /// Makes rbNone and all line radio buttons act as one group. Every line other than the sender
      /// loses its active mark, and rbNone is unchecked unless it was the one clicked.
      /// </summary>
      private void SetCheckedState(object sender)
      {
         if (sender != rbNone)
         {
            rbNone.Checked = false;
         }

         foreach (FormulaLine line in _formulaLines)
         {
            if (sender != line)
            {
               line.IsActiveFormula = false;
            }
         }         
      }

      private void btnRemove_Click(object sender, EventArgs e)
      {
         // A button's position in _removeButtons is also the index of its line in _formulaLines.
         var buttonPosInArray = _removeButtons.IndexOf(sender as System.Windows.Forms.Button);
         var line = _formulaLines[buttonPosInArray];
         RemoveFormulaLine(line);
      }

      /// <summary>
      /// Removes the formula line and its remove button.
      /// </summary>
      /// <param name="line">The line.</param>
      public void RemoveFormulaLine(FormulaLine line)
      {
         // Row 0 holds the none panel, so a line in row r is at list index r - 1.
         var idx = tblFormulas.GetRow(line) - 1;
         var button = _removeButtons[idx];
         _removeButtons.Remove(button);
         tblFormulas.Controls.Remove(button);
         button.Dispose();

         // Re-reads the line from the list at that index, so the line removed is the one paired
         // with the removed button.
         line = _formulaLines[idx];
         _formulaLines.Remove(line);
         tblFormulas.Controls.Remove(line);
         line.Dispose();

         // Moves each later pair up one row; for example, after removing index 1, the pair at
         // index 2 goes from row 3 to row 2. The add button then takes the row before the last,
         // and the now empty last row is dropped.
         for (int i = idx; i < _removeButtons.Count; i++)
         {
            tblFormulas.SetRow(_removeButtons[i], i + 1);
            tblFormulas.SetRow(_formulaLines[i], i + 1);
         }
         tblFormulas.SetRow(btAddFormula, tblFormulas.RowCount - 2);


         // remove last row
         tblFormulas.RowStyles.RemoveAt(tblFormulas.RowCount - 1);
         tblFormulas.RowCount--;
      }
      #endregion
      
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            // ReSharper disable UseObjectOrCollectionInitializer
            components.Dispose();
            // ReSharper restore UseObjectOrCollectionInitializer
         }
         base.Dispose(disposing);
      }
   }
}
