/*
 * A topmost fixed tool window centered on the screen, showing a bold caption, a body text and a
 * close button on top of a gradient-filled panel. The public properties pass through to the two
 * labels and the panel's gradient colors, so callers set them after construction and before
 * showing the form. GradientPanel keeps its drawing options in fields, and each setter invalidates
 * the panel so that OnPaint redraws with the new values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LoadingScreen
{
	internal class MessageBoxForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private GradientPanel panel1;
		private System.Windows.Forms.Button button1;
		private Label label1;
		private Label label2;
		
		/// <summary>
		/// Each caption and text property comes in two names that read and write the same label, so
		/// setting either name changes the shown text.
		/// </summary>
		public string Snag_Caption { get { return label1.Text; } set { label1.Text = value; } }
		public string MessageBoxCaption { get { return label1.Text; } set { label1.Text = value; } }
		public string Snag_Text { get { return label2.Text; } set { label2.Text = value; } }
		public string MessageBoxText { get { return label2.Text; } set { label2.Text = value; } }
		/// <summary>
		/// These four properties pass through to the panel's begin and end colors, and setting them
		/// triggers a repaint through the panel's setters.
		/// </summary>
		public Color Gradient_Begin { get { return panel1.GetGradientBegin(); } set { panel1.SetGradientBegin(value); } }
		public Color MessageBoxGradientBegin { get { return panel1.GetGradientBegin(); } set { panel1.SetGradientBegin(value); } }
		public Color MessageBoxGradientEnd { get { return panel1.GetGradientEnd(); } set { panel1.SetGradientEnd(value); } }
		public Color Gradient_End { get { return panel1.GetGradientEnd(); } set { panel1.SetGradientEnd(value); } }
		
		public MessageBoxForm()
		{
			InitializeComponent();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			panel1 = new GradientPanel();
			label2 = new Label();
			label1 = new Label();
			button1 = new System.Windows.Forms.Button();
			panel1.SuspendLayout();
			SuspendLayout();
			//
			// panel1
			//
			panel1.SetGradientBegin(Color.White);
			panel1.Controls.Add(label2);
			panel1.Controls.Add(label1);
			panel1.Controls.Add(button1);
			panel1.SetInverted(false);
			panel1.SetDiagonal(true);
			panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			panel1.SetGradientEnd(Color.FromArgb(157, 211, 252));
			panel1.SetVertical(true);
			panel1.SetSolid(true);
			panel1.Location = new System.Drawing.Point(0, 0);
			panel1.Name = "panel1";
			panel1.SetHighlighted(false);
			panel1.Size = new System.Drawing.Size(282, 154);
			panel1.TabIndex = 0;
			//
			// label2
			//
			label2.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			label2.BackColor = System.Drawing.Color.Transparent;
			label2.Location = new System.Drawing.Point(8, 32);
			label2.Name = StringTable.Literals.GetString(14058);
			label2.Size = new System.Drawing.Size(268, 88);
			label2.TabIndex = 2;
			label2.Text = StringTable.Literals.GetString(14074);
			//
			// label1
			//
			label1.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			label1.Location = new System.Drawing.Point(0, 8);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(280, 16);
			label1.TabIndex = 1;
			label1.Text = StringTable.Literals.GetString(14300);
			label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			// button1
			//
			button1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
			button1.BackColor = System.Drawing.SystemColors.Control;
			button1.Location = new System.Drawing.Point(200, 127);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 20);
			button1.TabIndex = 0;
			button1.Text = StringTable.Literals.GetString(14364);
			button1.UseVisualStyleBackColor = false;
			button1.Click += new EventHandler(button1_Click);
			//
			// MessageBox
			//
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(282, 154);
			Controls.Add(panel1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			Name = "MessageBox";
			ShowIcon = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			TopMost = true;
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}		
		#endregion
		
		/// <summary>
		/// The button is the only control that closes the form.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Close();
		}

		internal class GradientPanel : System.Windows.Forms.Panel
		{
			private Color gradientBegin;
			private Color gradientEnd;
			private bool vertical;
			private bool solid;
			private bool inverted;
			private bool diagonal;
			private bool highlighted;
			
			public Color GetGradientBegin()
			{
				return gradientBegin;
			}
			
			/// <summary>
			/// Each setter calls Invalidate after storing its value, so the next paint picks up the
			/// change without any further call.
			/// </summary>
			public void SetGradientBegin(Color e)
			{
				gradientBegin = e;
				Invalidate();
			}
			
			public bool GetHighlighted()
			{
				return highlighted;
			}
			
			public void SetHighlighted(bool e)
			{
				highlighted = e;
				Invalidate();
			}
			
			public bool GetVertical()
			{
				return vertical;
			}
			
			public void SetVertical(bool e)
			{
				vertical = e;
				Invalidate();
			}
			
			public bool GetInverted()
			{
				return inverted;
			}
			
			public void SetInverted(bool e)
			{
				inverted = e;
				Invalidate();
			}
			
			public bool GetDiagonal()
			{
				return diagonal;
			}
			
			public void SetDiagonal(bool e)
			{
				diagonal = e;
				Invalidate();
			}
			
			public bool GetSolid()
			{
				return solid;
			}
			
			public void SetSolid(bool e)
			{
				solid = e;
				Invalidate();
			}
			
			public Color GetGradientEnd()
			{
				return gradientEnd;
			}
			
			public void SetGradientEnd(Color e)
			{
				gradientEnd = e;
				Invalidate();
			}
			
			protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
				LinearGradientMode linearGradientMode;
				Color color1 = gradientBegin;
				Color color2 = gradientEnd;
				
				// When vertical is true the mode is Horizontal, so the colors change from left to
				// right; with the designer settings this gives white on the left and light blue on
				// the right.
				if (vertical)
				{
					linearGradientMode = LinearGradientMode.Horizontal;
				}
				else
				{
					linearGradientMode = LinearGradientMode.Vertical;
				}
				
				// When solid is false the two colors swap places, so the end color is drawn first.
				if (!solid)
				{
					color1 = gradientEnd;
					color2 = gradientBegin;
				}
				
				// Inverted overrides the mode chosen above, and only then does diagonal matter:
				// true gives ForwardDiagonal, false gives BackwardDiagonal.
				if (inverted)
				{
					linearGradientMode = diagonal ? LinearGradientMode.ForwardDiagonal : LinearGradientMode.BackwardDiagonal;
				}
				
				// LinearGradientBrush rejects a rectangle with zero width or height, so a
				// collapsed panel skips painting.
				if (Width <= 0) return;
				if (Height <= 0) return;
				
				Rectangle rect = new Rectangle(0, 0, Width, Height);
				LinearGradientBrush linGrBrush = new LinearGradientBrush(rect, color1, color2, linearGradientMode);
				
				// The sigma bell shape puts the end color's peak at 70 percent across the
				// rectangle and fades back toward the begin color at both edges.
				if (highlighted)
				{
					linGrBrush.SetSigmaBellShape(0.7f);
				}
				
				e.Graphics.FillRectangle(linGrBrush, rect);
				linGrBrush.Dispose();
			}
		}
	}
}
