/*
 * A test dialog where the user picks an edition with the Ent, Pro or Std radio button and then one
 * of three buttons: new trial, expired trial or license test. The shared click handler maps that
 * pair to a TestType value, stores it, and closes the form, so the choice is read from TestType
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.Trial.Test
{
	public partial class TestSelectioForm : Form
	{
		private TestType testType;

		public TestSelectioForm()
		{
			InitializeComponent();
			LocalizeComponent();

			btnLic.Text = "License Test";
			btnExpiredEnt.Text = "Expired Trial Test";
			btnTrialEnt.Text = "New Trial Test";
		}

		public TestType TestType
		{
			get { return testType; }
			private set { testType = value; }
		}

		private void LocalizeComponent()
		{
			this.Text = Devart.SytaTor.TrialRes.TestSelectioForm_this_Text;
			rbEnt.Text = Devart.SytaTor.TrialRes.TestSelectioForm_rbEnt_Text;
			rbPro.Text = Devart.SytaTor.TrialRes.TestSelectioForm_rbPro_Text;
			rbStd.Text = Devart.SytaTor.TrialRes.TestSelectioForm_rbStd_Text;
			lblSelect.Text = Devart.SytaTor.TrialRes.TestSelectioForm_label1_Text;
		}

		/// <summary>
		/// The sender tells the buttons apart and the checked radio picks the edition; if no radio
		/// is checked, TestType keeps its previous value, yet the form still closes.
		/// </summary>
		private void btnClick(object sender, EventArgs e)
		{
			if (sender == btnTrialEnt)
			{
				if (rbEnt.Checked)
				{
					this.TestType = TestType.TrialEnt;
				}
				else if (rbPro.Checked)
				{
					this.TestType = TestType.TrialPro;
				}
				else if (rbStd.Checked)
				{
					this.TestType = TestType.TrialStd;
				}
			}
			else if (sender == btnExpiredEnt)
			{
				if (rbEnt.Checked)
				{
					this.TestType = TestType.TrialEntExpired;
				}
				else if (rbPro.Checked)
				{
					this.TestType = TestType.TrialProExpired;
				}
				else if (rbStd.Checked)
				{
					this.TestType = TestType.TrialStdExpired;
				}
			}
			else if (sender == btnLic)
			{
				if (rbEnt.Checked)
				{
					this.TestType = TestType.Enterprise;
				}
				else if (rbPro.Checked)
				{
					this.TestType = TestType.Professional;
				}
				else if (rbStd.Checked)
				{
					this.TestType = TestType.Standard;
				}
			}
			this.Close();
		}
	}
}
