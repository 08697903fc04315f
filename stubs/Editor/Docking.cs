// Stand-in for the level editor's docking windows (CSharpFramework.Docking).
using System.Windows.Forms;

namespace CSharpFramework.Docking
{
    /// <summary>
    /// A window that docks into the editor's docking area when shown.
    /// </summary>
    public class DockableForm : Form
    {
        Control m_DockingArea;

        public DockableForm(Control dockingArea)
        {
            m_DockingArea = dockingArea;
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
        }

        public bool IsHidden
        {
            get { return !Visible; }
        }

        public void ShowDockable()
        {
            if (m_DockingArea != null && Parent != m_DockingArea)
                m_DockingArea.Controls.Add(this);
            Show();
        }
    }
}
