namespace Solrilor.Documentation.Design
{
    partial class PaperControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
