using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Trial.Test;

namespace Devart.Trial.Test
{
	partial class TestSelectioForm
	{
		private IContainer components = null;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		private Label lblSelect;
		private RadioButton rbEnt;
		private RadioButton rbPro;
		private RadioButton rbStd;
		private Button btnTrialEnt;
		private Button btnExpiredEnt;
		private Button btnLic;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.rbEnt = new System.Windows.Forms.RadioButton();
			this.rbPro = new System.Windows.Forms.RadioButton();
			this.rbStd = new System.Windows.Forms.RadioButton();
			this.lblSelect = new System.Windows.Forms.Label();
			this.btnLic = new System.Windows.Forms.Button();
			this.btnTrialEnt = new System.Windows.Forms.Button();
			this.btnExpiredEnt = new System.Windows.Forms.Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblSelect, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnLic, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.btnTrialEnt, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnExpiredEnt, 1, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(43, 39);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(345, 433);
			this.tableLayoutPanel1.TabIndex = 4;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 3;
			this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.rbEnt, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.rbPro, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.rbStd, 2, 0);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 45);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(217, 41);
			this.tableLayoutPanel2.TabIndex = 5;
			// 
			// rbEnt
			// 
			this.rbEnt.AutoSize = true;
			this.rbEnt.Checked = true;
			this.rbEnt.Location = new System.Drawing.Point(11, 10);
			this.rbEnt.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.rbEnt.Name = "rbEnt";
			this.rbEnt.Size = new System.Drawing.Size(50, 21);
			this.rbEnt.TabIndex = 7;
			this.rbEnt.TabStop = true;
			this.rbEnt.Text = "Ent";
			this.rbEnt.UseVisualStyleBackColor = true;
			// 
			// rbPro
			// 
			this.rbPro.AutoSize = true;
			this.rbPro.Location = new System.Drawing.Point(83, 10);
			this.rbPro.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.rbPro.Name = "rbPro";
			this.rbPro.Size = new System.Drawing.Size(51, 21);
			this.rbPro.TabIndex = 7;
			this.rbPro.TabStop = true;
			this.rbPro.Text = "Pro";
			this.rbPro.UseVisualStyleBackColor = true;
			// 
			// rbStd
			// 
			this.rbStd.AutoSize = true;
			this.rbStd.Location = new System.Drawing.Point(156, 10);
			this.rbStd.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.rbStd.Name = "rbStd";
			this.rbStd.Size = new System.Drawing.Size(50, 21);
			this.rbStd.TabIndex = 7;
			this.rbStd.TabStop = true;
			this.rbStd.Text = "Std";
			this.rbStd.UseVisualStyleBackColor = true;
			// 
			// lblSelect
			// 
			this.lblSelect.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblSelect, 2);
			this.lblSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblSelect.Location = new System.Drawing.Point(11, 10);
			this.lblSelect.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.lblSelect.Name = "lblSelect";
			this.lblSelect.Size = new System.Drawing.Size(155, 25);
			this.lblSelect.TabIndex = 5;
			this.lblSelect.Text = "Select product:";
			// 
			// btnLic
			// 
			this.btnLic.Location = new System.Drawing.Point(11, 150);
			this.btnLic.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.btnLic.Name = "btnLic";
			this.btnLic.Size = new System.Drawing.Size(150, 34);
			this.btnLic.TabIndex = 2;
			this.btnLic.UseVisualStyleBackColor = true;
			this.btnLic.Click += new System.EventHandler(this.btnClick);
			// 
			// btnTrialEnt
			// 
			this.btnTrialEnt.Location = new System.Drawing.Point(11, 96);
			this.btnTrialEnt.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.btnTrialEnt.Name = "btnTrialEnt";
			this.btnTrialEnt.Size = new System.Drawing.Size(150, 34);
			this.btnTrialEnt.TabIndex = 2;
			this.btnTrialEnt.UseVisualStyleBackColor = true;
			this.btnTrialEnt.Click += new System.EventHandler(this.btnClick);
			// 
			// btnExpiredEnt
			// 
			this.btnExpiredEnt.Location = new System.Drawing.Point(183, 96);
			this.btnExpiredEnt.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
			this.btnExpiredEnt.Name = "btnExpiredEnt";
			this.btnExpiredEnt.Size = new System.Drawing.Size(150, 34);
			this.btnExpiredEnt.TabIndex = 2;
			this.btnExpiredEnt.UseVisualStyleBackColor = true;
			this.btnExpiredEnt.Click += new System.EventHandler(this.btnClick);
			// 
			// TestSelectioForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(431, 511);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "TestSelectioForm";
			this.Padding = new System.Windows.Forms.Padding(43, 39, 43, 39);
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Trial";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
