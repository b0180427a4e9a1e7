/*
 * Extends the WinForms error provider so that setting an error also places the icon according to
 * the control's kind, counts SetError calls, and passes the message to the enclosing TabControlEx
 * for the tab page that holds the control. Clear resets the count, while ClearError removes one
 * control's message without changing it.
 */
using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    public class ErrorProviderEx : ErrorProvider
    {
        private int _errorsCount = 0;

        public int ErrorsCount
            {
            get
                {
                return _errorsCount;
                }
            set
                {
                _errorsCount = value;
                }
            }


        /// <summary>
        /// Hides rather than overrides the base member, so a call made through an
        /// ErrorProvider-typed reference skips this method and the count reset; SetError behaves
        /// the same way.
        /// </summary>
        new public void Clear()
            {
            base.Clear();
            _errorsCount = 0;
            }

        public void ClearError(Control control)
            {
            // Calls the base SetError directly, so ErrorsCount and any TabControlEx tab stay as
            // they were.
            base.SetError(control, "");
            }

        new public void SetError(Control control, String value)
            {
            // A negative padding pulls the icon back over the control's own edge; tab pages and
            // group boxes also move it to the top right corner.
            if (control is TextBoxBase)
                {
                SetIconPadding(control, -18);
                }
            else if (control is ComboBox)
                {
                SetIconPadding(control, -36);
                }
            else if (control is TabPage)
                {
                SetIconAlignment(control, ErrorIconAlignment.TopRight);
                SetIconPadding(control, -18);
                }
            else if (control is GroupBox)
                {
                SetIconAlignment(control, ErrorIconAlignment.TopRight);
                SetIconPadding(control, -18);
                }
            else
                {
                SetIconPadding(control, 0);
                }

            base.SetError(control, value);
            // One is added on every call, including calls with an empty message.
            _errorsCount += 1;           

            // Walks up the parent chain while childControl holds the control one level below the
            // current ancestor: for a TextBox inside a Panel inside a TabPage inside a
            // TabControlEx, childControl is the TabPage when the TabControlEx is reached. Only
            // exact types match, and the walk stops at the first TabControlEx whether or not a
            // TabPage lies beneath it.
            Control childControl = null;
            Control ancestor = control;
            while (ancestor != null)
                {
                if (ancestor.GetType() == typeof(TabControlEx))
                    {
                    if (childControl != null)
                        {
                        if (childControl.GetType() == typeof(TabPage))
                            {
                            TabPage tabPageFound = (TabPage)childControl;
                            ((TabControlEx)ancestor).SetError(tabPageFound.Name, value);
                            break;
                            }
                        }
                    break;
                    }
                childControl = ancestor;
                ancestor = ancestor.Parent;
                }
            }
        }
    }
