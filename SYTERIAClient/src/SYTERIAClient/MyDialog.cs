using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SYTERIAClient
{
	/// <summary>
	/// Dialog that lets the user pick one of several Excel instances.
	/// </summary>
	internal class MyDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.GroupBox radiogroup;
		private System.Windows.Forms.RadioButton radio_button;
		/// <summary>
		/// Holds the zero-based position of the checked button, counted only over RadioButton
		/// children of the group box.
		/// </summary>
		public int Radio; // this value will store which radio button has been checked

		/// <summary>
		/// This runs on Click only, so if the user never clicks, Radio stays 0, which matches the
		/// first button being checked at start.
		/// </summary>
		private void OnRadio(object sender, System.EventArgs e)
		{
			int i=0;

			// This code will toggle which radio button has been
			// selected.  We do this by iterating through the controls
			// stored in the form, and checking to see if it is a
			// RadioButton.  If it is a radio button, we check to
			// see if it has been checked.
			foreach (Object objCtrl in radiogroup.Controls)
			{
				// Check for a Radio Button
				if (objCtrl is RadioButton)
				{
					// See if it has been checked
					if (((RadioButton)objCtrl).Checked)
						// Set the return value to the appropriate radio button that was checked
						Radio = i;
					// Increment the counter
					i++;
				}
			}
		}

		public MyDialog(List<string> p_excelCapList) // those are the values for the caption of the radio button
		{
			int nchar = 0;
			int w = 0;
			int h = 0;
			int radiogrp_h = 0;
			int xpos = 0;
			int ypos = 0;
			
			for(int p=0;p<p_excelCapList.Count;p++)
			{
				if (p_excelCapList[p].Length > nchar) nchar = p_excelCapList[p].Length;
			}
			
			
			// Width is at least 400 px and grows by about 8 px per character of the longest
			// caption, e.g. 60 characters gives 480.
			w = 400;
			if (nchar*8 > w) w = nchar*8;
			// 110 px for buttons and margins plus 30 px per row, with one extra row, e.g. 3
			// captions give 110 + 120 = 230.
			h  = 110 + 30*(p_excelCapList.Count+1);
			
			this.Size = new System.Drawing.Size(w,h);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = "Multiple Excel Instances";

			// The same one-extra-row rule as the form height, so the group box always leaves 110
			// px below it for the buttons.
			radiogrp_h = 30*(p_excelCapList.Count+1);

			int contentWidth = w - 20; // width of the content area - also used to place the Cancel button
			int radioWidth = contentWidth - 20; // width of the radio buttons

			okButton = new Button();
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			// Both buttons sit 70 px above the bottom edge, inside the 110 px margin kept below
			// the group box.
			okButton.Location = new System.Drawing.Point(20, h-70);
			okButton.Size = new System.Drawing.Size(80, 25);
			okButton.Text = "OK";
			Controls.Add(okButton);
			
			cancelButton = new Button();
			cancelButton.Location = new System.Drawing.Point(contentWidth-100, h-70);
			cancelButton.Size = new System.Drawing.Size(80, 25);
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Controls.Add(cancelButton);

			radiogroup = new GroupBox();
			radiogroup.Text = "Please select...";
			radiogroup.Location = new System.Drawing.Point(10, 20);
			radiogroup.Size = new System.Drawing.Size(contentWidth,(radiogrp_h));
			Controls.Add(radiogroup);
			
			xpos = 10;
			ypos = 20;
			
			for(int p=0;p<p_excelCapList.Count;p++)
			// "add radio buttons"
			{
				// Create radio button control with appropriate styling
				radio_button = new RadioButton();
				radio_button.Location = new System.Drawing.Point(xpos, ypos);
				// Buttons are 20 px narrower than the group box so captions stay within its
				// border.
				radio_button.Size = new System.Drawing.Size(radioWidth, 25);
				radio_button.Click += new EventHandler(OnRadio);
				// Set this radio's parent to the grouping box above (populate as we go).
				radio_button.Text = p_excelCapList[p];
				// The first caption is preselected so that an immediate OK returns index 0.
				if (p == 0) radio_button.Checked = true; // the first element will be the start up
				radiogroup.Controls.Add(radio_button);
				// A 30 px step matches the per-row allowance in the height calculation.
				ypos = ypos + 30;
			}
		}
	}
}
