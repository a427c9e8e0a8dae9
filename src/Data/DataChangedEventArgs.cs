/*
 * Event arguments carrying a settable selection path.
 */
using System;

namespace Renlerio.CalcEngine.Data
{
    public class DataChangedEventArgs : EventArgs
    {
        public SelectionPath SelectionPath { get; set; }
    }
}
