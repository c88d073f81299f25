using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace DorreVik.WinForms.Common
{
	/// <summary>
	/// About box showing the assembly name, build and contact information.
	/// </summary>
	internal class AboutBox : System.Windows.Forms.Form
	{
        /// <summary>
        /// private variable to store the workerinfo string
        /// </summary>
		private String workerInfo;
        /// <summary>
        /// picture box that holds the logo
        /// </summary>
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// label that gets populated with the fax number
        /// </summary>
        private System.Windows.Forms.Label labelFax;
        /// <summary>
        /// label that gets populated with the phone number
        /// </summary>
        private System.Windows.Forms.Label labelPhone;
        /// <summary>
        /// label that gets populated with the sales contact information
        /// </summary>
        private System.Windows.Forms.Label labelSales;
        /// <summary>
        /// label that gets populated with the support contact information
        /// </summary>
        private System.Windows.Forms.Label labelSupport;
        /// <summary>
        /// label that gets populated with the build information
        /// </summary>
        private System.Windows.Forms.Label labelBuild;
        /// <summary>
        /// label that gets populated with the web address
        /// </summary>
        private System.Windows.Forms.Label labelWeb;
        /// <summary>
        /// label that gets populated with the copyright information
        /// </summary>
        private System.Windows.Forms.Label labelCopyright;
        /// <summary>
        /// label that gets populated with the product name
        /// </summary>
        private System.Windows.Forms.Label labelProduct;
        /// <summary>
        /// required designer variable - never used in code
        /// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// private variable to store the advanced feature state of the assembly
        /// </summary>
		private int advancedState = 0;

		#region Construction
        /// <summary>
        /// AboutBox constructor
        /// </summary>
        public AboutBox()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();            
        }

        /// <summary>
        /// overload for disposing of the Component resources
        /// </summary>
        /// <param name="disposing">flag to indicate if resources should be disposed or not</param>
        protected override void Dispose( bool disposing )
        {
            // Contained components are released only on an explicit Dispose. The finalizer path
            // leaves managed objects to the runtime.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		

        #endregion

        /// <summary>
		/// Changes the copyright text displayed in the about box
		/// </summary>        
        /// <param name="stringCopyright">string with copyright information to display</param>
        public void ChangeCopyright(String stringCopyright)
        {
            this.labelCopyright.Text = stringCopyright;
        }

        /// <summary>
        /// WorkerInfo() property value for the Worker object data
        /// </summary>
        public String WorkerInfo
        {
            set
            {
                this.workerInfo = value;
            }
            get
            {
                return this.workerInfo;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// required method for designer support - do not modify
        /// the contents of this method with the code editor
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
			this.labelFax.Text = "FAX: 555.010.0199";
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
			this.labelSales.Text = "Sales: sales@samplevendor.example";
			this.labelSales.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// labelSupport
			// 
			this.labelSupport.ForeColor = System.Drawing.Color.White;
			this.labelSupport.Location = new System.Drawing.Point(11, 144);
			this.labelSupport.Name = "labelSupport";
			this.labelSupport.Size = new System.Drawing.Size(153, 14);
			this.labelSupport.TabIndex = 13;
			this.labelSupport.Text = "Support: support@samplevendor.example";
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
			this.labelBuild.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelWeb
			// 
			this.labelWeb.ForeColor = System.Drawing.Color.White;
			this.labelWeb.Location = new System.Drawing.Point(24, 120);
			this.labelWeb.Name = "labelWeb";
			this.labelWeb.Size = new System.Drawing.Size(248, 15);
			this.labelWeb.TabIndex = 11;
			this.labelWeb.Text = "Web: http://www.samplevendor.example";
			this.labelWeb.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelCopyright
			// 
			this.labelCopyright.ForeColor = System.Drawing.Color.White;
			this.labelCopyright.Location = new System.Drawing.Point(0, 64);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(296, 56);
			this.labelCopyright.TabIndex = 10;
			this.labelCopyright.Text = "Copyright © 1997-2008 Sample Vendor Corp.\nAll Rights Reserved.";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelProduct
			// 
			this.labelProduct.Font = new System.Drawing.Font("Tahoma", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelProduct.ForeColor = System.Drawing.Color.White;
			this.labelProduct.Location = new System.Drawing.Point(2, 14);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(293, 29);
			this.labelProduct.TabIndex = 9;
			this.labelProduct.Text = "Sample Vendor 1";
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AboutBox
			// 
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
			this.Text = "About Sample Vendor 1";
			this.Load += new System.EventHandler(this.AboutBox_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        #region Interface Event Handlers

        private void AboutBox_Load(object sender, System.EventArgs e)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName asmName = assembly.GetName();
            this.Text = "About " + asmName.Name;
            this.labelProduct.Text = asmName.Name;
            this.labelBuild.Text = "Build " + asmName.Version.ToString();
        }

        private void pictureBoxLogo_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The logo hides a three-step click sequence: left, then right, then left. Any other
            // button at the first two steps sends the sequence back to zero.
            if (advancedState == 0)
            {
                if (((e.Button & MouseButtons.Left) == MouseButtons.Left))
                {
                    advancedState++;
                }
                else
                {
                    advancedState = 0;
                }
            }
            else if (advancedState == 1)
            {
                if (((e.Button & MouseButtons.Right) == MouseButtons.Right))
                {
                    advancedState++;
                }
                else
                {
                    advancedState = 0;
                }
            }
            else if (advancedState == 2)
            {
                // The third click shows the worker information only when it is a left click and
                // the text is not empty. The sequence resets either way.
                if (((e.Button & MouseButtons.Left) == MouseButtons.Left) &&
                        !String.IsNullOrEmpty(this.workerInfo))
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    AssemblyName asmName = assembly.GetName();
                    MessageBox.Show(this, this.workerInfo, asmName.Name);
                }

                advancedState = 0;
            }
            else
            {
                // Any state outside 0 to 2 starts the sequence over.
                advancedState = 0;
            }
        }

        #endregion
    }
}
