using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace DorreVik.WinForms.Common
{
	internal class AboutBox : System.Windows.Forms.Form
	{
		// data
		private string workerInfo;
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		/// <summary>
		/// Progress through the logo click sequence: 0 waits for a left click, 1 for a right click,
		/// 2 for the final left click. Any other button resets it to 0.
		/// </summary>
		int advancedState = 0;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelFax;
        private System.Windows.Forms.Label labelPhone;
        private System.Windows.Forms.Label labelSales;
        private System.Windows.Forms.Label labelSupport;
        private System.Windows.Forms.Label labelBuild;
        private System.Windows.Forms.Label labelWeb;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Label labelProduct;
        private System.ComponentModel.Container components = null;


		// construction
		public AboutBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// AboutBox_Load never touches labelCopyright, so text set here before the dialog is shown
        /// stays visible.
        /// </summary>
        public void ChangeCopyright(string stringCopyright) 
        {
            this.labelCopyright.Text = stringCopyright;

        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutBox));
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelFax = new System.Windows.Forms.Label();
            this.labelPhone = new System.Windows.Forms.Label();
            this.labelSales = new System.Windows.Forms.Label();
            this.labelSupport = new System.Windows.Forms.Label();
            this.labelBuild = new System.Windows.Forms.Label();
            this.labelWeb = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelProduct = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
            this.pictureBoxLogo.Location = new System.Drawing.Point(7, 39);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(233, 107);
            this.pictureBoxLogo.TabIndex = 0;
            this.pictureBoxLogo.TabStop = false;
            this.pictureBoxLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxLogo_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelFax);
            this.panel1.Controls.Add(this.labelPhone);
            this.panel1.Controls.Add(this.labelSales);
            this.panel1.Controls.Add(this.labelSupport);
            this.panel1.Controls.Add(this.labelBuild);
            this.panel1.Controls.Add(this.labelWeb);
            this.panel1.Controls.Add(this.labelCopyright);
            this.panel1.Controls.Add(this.labelProduct);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(242, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(296, 185);
            this.panel1.TabIndex = 1;
            // 
            // labelFax
            // 
            this.labelFax.ForeColor = System.Drawing.Color.White;
            this.labelFax.Location = new System.Drawing.Point(186, 160);
            this.labelFax.Name = "labelFax";
            this.labelFax.Size = new System.Drawing.Size(110, 15);
            this.labelFax.TabIndex = 16;
            this.labelFax.Text = "FAX: 555.010.0101";
            this.labelFax.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelPhone
            // 
            this.labelPhone.ForeColor = System.Drawing.Color.White;
            this.labelPhone.Location = new System.Drawing.Point(11, 160);
            this.labelPhone.Name = "labelPhone";
            this.labelPhone.Size = new System.Drawing.Size(153, 15);
            this.labelPhone.TabIndex = 15;
            this.labelPhone.Text = "Telephone: 555.010.0100";
            this.labelPhone.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelSales
            // 
            this.labelSales.ForeColor = System.Drawing.Color.White;
            this.labelSales.Location = new System.Drawing.Point(186, 144);
            this.labelSales.Name = "labelSales";
            this.labelSales.Size = new System.Drawing.Size(125, 14);
            this.labelSales.TabIndex = 14;
            this.labelSales.Text = "Sales: sales@vendor.example";
            this.labelSales.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelSupport
            // 
            this.labelSupport.ForeColor = System.Drawing.Color.White;
            this.labelSupport.Location = new System.Drawing.Point(11, 144);
            this.labelSupport.Name = "labelSupport";
            this.labelSupport.Size = new System.Drawing.Size(153, 14);
            this.labelSupport.TabIndex = 13;
            this.labelSupport.Text = "Support: support@vendor.example";
            this.labelSupport.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelBuild
            // 
            this.labelBuild.ForeColor = System.Drawing.Color.White;
            this.labelBuild.Location = new System.Drawing.Point(24, 46);
            this.labelBuild.Name = "labelBuild";
            this.labelBuild.Size = new System.Drawing.Size(248, 15);
            this.labelBuild.TabIndex = 12;
            this.labelBuild.Text = "Build 1.0.0.0";
            this.labelBuild.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // labelWeb
            // 
            this.labelWeb.ForeColor = System.Drawing.Color.White;
            this.labelWeb.Location = new System.Drawing.Point(24, 120);
            this.labelWeb.Name = "labelWeb";
            this.labelWeb.Size = new System.Drawing.Size(248, 15);
            this.labelWeb.TabIndex = 11;
            this.labelWeb.Text = "Web: http://www.vendor.example";
            this.labelWeb.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // labelCopyright
            // 
            this.labelCopyright.ForeColor = System.Drawing.Color.White;
            this.labelCopyright.Location = new System.Drawing.Point(0, 64);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(296, 56);
            this.labelCopyright.TabIndex = 10;
            this.labelCopyright.Text = "Copyright © 1997-2008 DorreVik Corp.\nAll Rights Reserved.";
            this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // labelProduct
            // 
            this.labelProduct.Font = new System.Drawing.Font("Tahoma", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelProduct.ForeColor = System.Drawing.Color.White;
            this.labelProduct.Location = new System.Drawing.Point(2, 14);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new System.Drawing.Size(293, 29);
            this.labelProduct.TabIndex = 9;
            this.labelProduct.Text = "DorreVik 1";
            this.labelProduct.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // AboutBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(52)))), ((int)(((byte)(101)))));
            this.ClientSize = new System.Drawing.Size(538, 185);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pictureBoxLogo);
            this.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.Text = "About DorreVik 1";
            this.Load += new System.EventHandler(this.AboutBox_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void AboutBox_Load(object sender, System.EventArgs e)
		{
			// get information from the assembly
			Assembly asm = Assembly.GetExecutingAssembly();
			AssemblyName asmName = asm.GetName();

			// dress the label strings accordingly
			this.Text = "About " + asmName.Name;
			this.labelProduct.Text = asmName.Name;
			this.labelBuild.Text = "Build " + asmName.Version.ToString();
		}

		public string WorkerInfo
		{
			get
			{
				return this.workerInfo;
			}

			set
			{
				this.workerInfo = value;
			}
		}

		private void pictureBoxLogo_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			switch (advancedState)
			{
				case 0:
					// For example, left moves 0 to 1, then right moves 1 to 2, while a right click
					// at 0 leaves it at 0.
					advancedState = ((e.Button & MouseButtons.Left) != 0 ? advancedState + 1 : 0);
					break;
				case 1:
					advancedState = ((e.Button & MouseButtons.Right) != 0 ? advancedState + 1 : 0);
					break;
				case 2:
					// The info box shows only for a non-empty WorkerInfo; an unset one shows nothing.
					if ((e.Button & MouseButtons.Left) != 0 && !String.IsNullOrEmpty(this.workerInfo))
					{
						// get information from the assembly
						Assembly asm = Assembly.GetExecutingAssembly();
						AssemblyName asmName = asm.GetName();

						MessageBox.Show(this, this.workerInfo, asmName.Name);
					}
					// The count resets after the third click whether or not the box appeared, so
					// the whole sequence must start again.
					advancedState = 0;
					break;
				default:
					advancedState = 0;
					break;
			}
		}
	}
}	
