/*
 * Provides two helper controls. ImageComboItem pairs any object with an image and returns the
 * object's text from ToString. ToolStripNumberControl places a NumericUpDown on a tool strip and
 * raises its own ValueChanged whenever the hosted control's value changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Privaro.WinForms
{
	/// <summary>
	/// ImageComboItem: Item displayed in the ImageCombo
	/// </summary>
	[DesignTimeVisible(false)]
	public class ImageComboItem : System.ComponentModel.Component
	{
		private object m_object;
		private System.Drawing.Image m_Image;

		// Object to draw
		[TypeConverterAttribute(typeof(StringConverter))]
		public object Item
		{
			get{return m_object;}
			set{m_object = value;}
		}

		// Image
		public System.Drawing.Image Image
		{
			get{return m_Image;}
			set{m_Image = value;}                
		}

		/// <summary>
		/// A null item gives empty text instead of throwing.
		/// </summary>
		public override string ToString()
		{
			if (m_object == null)
			{
				return string.Empty;
			}
			return m_object.ToString();
		}

	}

	[System.Windows.Forms.Design.ToolStripItemDesignerAvailability(
			 System.Windows.Forms.Design.ToolStripItemDesignerAvailability.ToolStrip)]
	public class ToolStripNumberControl: System.Windows.Forms.ToolStripControlHost
	{
		public ToolStripNumberControl()
			: base(new System.Windows.Forms.NumericUpDown())
		{
		}

		protected override void OnSubscribeControlEvents(Control control) {
			base.OnSubscribeControlEvents(control);
			System.Windows.Forms.NumericUpDown numericUpDown =
				(System.Windows.Forms.NumericUpDown)control;
			// Paired with the removal below, so the handler stays attached only while the host is
			// subscribed to the control.
			numericUpDown.ValueChanged +=new System.EventHandler(OnValueChanged);
		}

		protected override void OnUnsubscribeControlEvents(Control control) {
			base.OnUnsubscribeControlEvents(control);
			System.Windows.Forms.NumericUpDown numericUpDown =
				(System.Windows.Forms.NumericUpDown)control;
			numericUpDown.ValueChanged -=new System.EventHandler(OnValueChanged);
		}

		public event EventHandler ValueChanged;

		public System.Windows.Forms.Control NumericUpDownControl {
			get {
				// The constructor always hosts a NumericUpDown, so this cast does not yield null.
				return Control as System.Windows.Forms.NumericUpDown;
			}
		}

		public void OnValueChanged(object sender, EventArgs e) {

			if (ValueChanged != null){
				// Raised with the tool strip item, not the NumericUpDown, as sender.
				ValueChanged(this, e);
			}
		}
	}
}
