// Stand-in for the level editor's undo support (CSharpFramework.UndoRedo).
using System.ComponentModel;

namespace CSharpFramework.UndoRedo
{
    /// <summary>
    /// Shows an object's properties as expandable sub-properties in the property grid.
    /// </summary>
    public class UndoableObjectConverter : ExpandableObjectConverter
    {
    }
}
