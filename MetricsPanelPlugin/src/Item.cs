/*
 * Wraps a WinForms CheckBox built at the given position and width, forwarding Text and IsChecked
 * to it and carrying an arbitrary Value alongside. The checkbox's CheckedChanged is relayed as
 * CheckChanged with the Item as sender, so handlers can read Value without looking for the
 * wrapper. The caller still has to add ItemCheckBox to a container for it to appear.
 */
using System;
using System.Windows.Forms;

namespace MetricsPanelPlugin
{
    public class Item
    {
        private CheckBox mItemCheckBox;

        public String Text 
        { 
            get 
            { 
                return mItemCheckBox.Text; 
            } 

            set 
            {
                mItemCheckBox.Text = value; 
            }
        }

        public bool IsChecked
        {
            get
            {
                return mItemCheckBox.Checked;
            }

            set
            {
                mItemCheckBox.Checked = value;
            }
        }

        public Object Value { get; set; }

        public CheckBox ItemCheckBox  
        {
            get
            {
                return mItemCheckBox;
            }
        }

        public event EventHandler CheckChanged;

        public Item(int top, int left, int width, String text = "", bool isChecked = false, Object value = null)
        {
            mItemCheckBox = new CheckBox {
                Checked = isChecked,
                Left = left,
                Text = text,
                Top = top,
                Width = width,
            };

            // Subscribed after the initializer has set Checked, so construction raises no
            // CheckChanged; later changes to IsChecked that alter the state do raise it.
            mItemCheckBox.CheckedChanged += new EventHandler(OnCheck);
            
            Value = value;
        }

        private void OnCheck(Object sender, EventArgs e)
        {
            if (CheckChanged != null)
            {
                CheckChanged(this, e);
            }
        }
    }
}
