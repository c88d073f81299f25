using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace DorreVik.WinForms.Common
{
	/// <summary>
	/// Summary description for AboutBox.
	/// </summary>
	internal class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelFax;
		private System.Windows.Forms.Label labelPhone;
		private System.Windows.Forms.Label labelSales;
		private System.Windows.Forms.Label labelSupport;
		private System.Windows.Forms.Label labelBuild;
		private System.Windows.Forms.Label labelWeb;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelProduct;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Text shown by the logo click sequence; null or empty means the third click shows
		/// nothing.
		/// </summary>
		string workerInfo;

		// advanced worker information.
		int advancedState = 0;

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

		public void ChangeCopyright(string stringCopyright) 
		{

			labelCopyright.Text = stringCopyright;
		}

		public string WorkerInfo 

		{
			get 
			{
				return workerInfo;
			}
			set
			{
				workerInfo = value;
			}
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
			this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
			this.pictureBoxLogo.Location = new System.Drawing.Point(7, 39);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(233, 107);
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			this.pictureBoxLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxLogo_MouseDown);
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.labelFax,
																				 this.labelPhone,
																				 this.labelSales,
																				 this.labelSupport,
																				 this.labelBuild,
																				 this.labelWeb,
																				 this.labelCopyright,
																				 this.labelProduct});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(242, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(296, 185);
			this.panel1.TabIndex = 1;
			this.labelFax.ForeColor = System.Drawing.Color.White;
			this.labelFax.Location = new System.Drawing.Point(186, 160);
			this.labelFax.Name = "labelFax";
			this.labelFax.Size = new System.Drawing.Size(110, 15);
			this.labelFax.TabIndex = 16;
			this.labelFax.Text = "FAX: 555.010.0101";
			this.labelFax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelPhone.ForeColor = System.Drawing.Color.White;
			this.labelPhone.Location = new System.Drawing.Point(11, 160);
			this.labelPhone.Name = "labelPhone";
			this.labelPhone.Size = new System.Drawing.Size(153, 15);
			this.labelPhone.TabIndex = 15;
			this.labelPhone.Text = "Telephone: 555.010.0100";
			this.labelPhone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelSales.ForeColor = System.Drawing.Color.White;
			this.labelSales.Location = new System.Drawing.Point(186, 144);
			this.labelSales.Name = "labelSales";
			this.labelSales.Size = new System.Drawing.Size(125, 14);
			this.labelSales.TabIndex = 14;
			this.labelSales.Text = "Sales: sales@vendor.example";
			this.labelSales.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelSupport.ForeColor = System.Drawing.Color.White;
			this.labelSupport.Location = new System.Drawing.Point(11, 144);
			this.labelSupport.Name = "labelSupport";
			this.labelSupport.Size = new System.Drawing.Size(153, 14);
			this.labelSupport.TabIndex = 13;
			this.labelSupport.Text = "Support: support@vendor.example";
			this.labelSupport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelBuild.ForeColor = System.Drawing.Color.White;
			this.labelBuild.Location = new System.Drawing.Point(24, 46);
			this.labelBuild.Name = "labelBuild";
			this.labelBuild.Size = new System.Drawing.Size(248, 15);
			this.labelBuild.TabIndex = 12;
			this.labelBuild.Text = "Build 1.0.0.0";
			this.labelBuild.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelWeb.ForeColor = System.Drawing.Color.White;
			this.labelWeb.Location = new System.Drawing.Point(24, 120);
			this.labelWeb.Name = "labelWeb";
			this.labelWeb.Size = new System.Drawing.Size(248, 15);
			this.labelWeb.TabIndex = 11;
			this.labelWeb.Text = "Web: http://www.vendor.example";
			this.labelWeb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelCopyright.ForeColor = System.Drawing.Color.White;
			this.labelCopyright.Location = new System.Drawing.Point(0, 64);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(296, 56);
			this.labelCopyright.TabIndex = 10;
			this.labelCopyright.Text = "Copyright © 1997-2008 DorreVik Corp.\nAll Rights Reserved.";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelProduct.Font = new System.Drawing.Font("Tahoma", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelProduct.ForeColor = System.Drawing.Color.White;
			this.labelProduct.Location = new System.Drawing.Point(2, 14);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(293, 29);
			this.labelProduct.TabIndex = 9;
			this.labelProduct.Text = "DorreVik 1";
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(52)), ((System.Byte)(101)));
			this.ClientSize = new System.Drawing.Size(538, 185);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pictureBoxLogo);
			this.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			Assembly assemblyLocal = Assembly.GetExecutingAssembly();
			AssemblyName assemblyName = assemblyLocal.GetName();

			this.Text = "About " + assemblyName.Name;
			labelProduct.Text = assemblyName.Name;
			labelBuild.Text = "Build " + assemblyName.Version.ToString();
		}

		/// <summary>
		/// A wrong button drops the count to 0 and does not count as a new first click. For
		/// example, left, left, right, left moves 0→1, 1→0, 0→0, 0→1.
		/// </summary>
		private void pictureBoxLogo_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			switch (advancedState)
			{
				
				//check for left mouse button
				case 0:
					if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
					    advancedState++;
				    else advancedState = 0;
				break;
				//check for right mouse button
				case 1:
				    if ((e.Button & MouseButtons.Right) == MouseButtons.Right) 
						advancedState++;
				    else  advancedState = 0;
				break;
				//show worker information
				case 2:
					if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
					{
					// Details are shown only when WorkerInfo has been set to a non-empty string
					// before the third click; an unset one shows nothing.
					if (!String.IsNullOrEmpty(workerInfo))
					{ 
						
						Assembly assemblyLocal = Assembly.GetExecutingAssembly();
						AssemblyName assemblyName = assemblyLocal.GetName();

						MessageBox.Show(this, workerInfo , assemblyName.Name); 
					}
					}
				    // The count resets after the third click even when nothing is shown, so the
				    // next sequence starts from the beginning.
				    advancedState = 0;
				break;

				default:
					advancedState = 0;
					break;
			}
		}
	}

}
