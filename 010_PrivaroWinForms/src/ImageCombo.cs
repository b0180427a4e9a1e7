using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Privaro.WinForms
{
	/// <summary>
	/// Summary description for ImageCombo.
	/// </summary>
	///
	public class ImageCombo : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.IContainer components;

		public ImageCombo()
		{
			InitializeComponent();
			base.DrawMode = DrawMode.OwnerDrawFixed;
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}

				// dispose of the object if its an image combo item...

				// i had to do this because ImageComboItem derives from component (to be visible in the component tray!)
				// if the object is a component and added to the components property of the designer, it'll kill it...
				if (Items != null)
				{
					// Only ImageComboItem entries are disposed; other item types are left to their
					// owners.
					foreach (object o in Items)
					{
						if (o is ImageComboItem)
						{
							((ImageComboItem)o).Dispose();
						}
					}
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The getter always reports OwnerDrawFixed, whatever was assigned, and the property is
		/// hidden from the designer. OnDrawItem runs only while the base control is owner-drawn.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public new DrawMode DrawMode
		{
			get
			{
				return DrawMode.OwnerDrawFixed;
			}
			set
			{
				base.DrawMode = value;
			}
		}

		/// <summary>
		/// Return the collection of items
		/// We can't change the type because it's already cast in the base classes.  Yuk!
		/// </summary>
		[Editor(typeof(ImageComboItemEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new ObjectCollection Items
		{
			// This hides the base property only to attach the item editor and content
			// serialization, so the designer writes out each item.
			get
			{
				return base.Items;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// check valid range
			if(e.Index == -1 || e.Index > Items.Count - 1)
				return;
			// draw background
			e.DrawBackground();

			// compute the draw zone of the image
			System.Drawing.Rectangle imgRect = new System.Drawing.Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
			// The image is a square as tall as the item, and the text starts 2 pixels after it.
			// For example, bounds of 100x16 at x=0 give the image 0..16 and the text 18..100.
			System.Drawing.RectangleF txtRect =  System.Drawing.RectangleF.FromLTRB(imgRect.Right + 2, e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);

			// draw image
			if(Items[e.Index] is ImageComboItem)
			{
				// The item stays in the list, so it is not disposed here.
				ImageComboItem comboItem = (ImageComboItem)Items[e.Index];
				{
					if (comboItem.Image != null)
					{
						e.Graphics.DrawImage(comboItem.Image, imgRect);
					}
				}
			}

			// draw the text...
			using (System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(this.ForeColor))
			{
				// DrawBackground has already painted the highlight, so selected text switches to
				// the matching highlight colour.
				if((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					sb.Color = System.Drawing.SystemColors.HighlightText;

				// Text stays on one line, is centred vertically, and ends in an ellipsis when it
				// is too long.
				System.Drawing.StringFormat sf = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap);
				sf.LineAlignment = System.Drawing.StringAlignment.Center;
				sf.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;

				e.Graphics.DrawString(Items[e.Index].ToString(),
					this.Font,
					sb,
					txtRect,
					sf);

				sf.Dispose();
				sb.Dispose();
			}
		}

		// use the collection editor applied to the ImageComboItem type
		private class ImageComboItemEditor : CollectionEditor
		{
			public ImageComboItemEditor(System.Type type) : base(type)
			{
			}

			/// <summary>
			/// New entries added in the designer are created as ImageComboItem instead of plain
			/// objects.
			/// </summary>
			protected override System.Type CreateCollectionItemType()
			{
				return typeof(Privaro.WinForms.ImageComboItem);
			}
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
