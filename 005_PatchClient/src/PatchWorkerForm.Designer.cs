namespace PatchClient
{
	partial class PatchWorkerForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.components = new System.ComponentModel.Container();
			this.sourcePathLabel = new System.Windows.Forms.Label();
			this.sourcePathTextBox = new System.Windows.Forms.TextBox();
			this.patchWorkerBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.sourcePathButton = new System.Windows.Forms.Button();
			this.targetPathButton = new System.Windows.Forms.Button();
			this.targetPathTextBox = new System.Windows.Forms.TextBox();
			this.targetPathLabel = new System.Windows.Forms.Label();
			this.patchPathButton = new System.Windows.Forms.Button();
			this.patchPathTextBox = new System.Windows.Forms.TextBox();
			this.patchPathLabel = new System.Windows.Forms.Label();
			this.poolNameTextBox = new System.Windows.Forms.TextBox();
			this.poolNameLabel = new System.Windows.Forms.Label();
			this.patchIdTextBox = new System.Windows.Forms.TextBox();
			this.patchIdLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.operationComboBox = new System.Windows.Forms.ComboBox();
			this.operationLabel = new System.Windows.Forms.Label();
			this.runButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.patchWorkerBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// sourcePathLabel
			// 
			this.sourcePathLabel.AutoSize = true;
			this.sourcePathLabel.Location = new System.Drawing.Point(9, 48);
			this.sourcePathLabel.Name = "sourcePathLabel";
			this.sourcePathLabel.Size = new System.Drawing.Size(60, 13);
			this.sourcePathLabel.TabIndex = 4;
			this.sourcePathLabel.Text = "&Source File";
			// 
			// sourcePathTextBox
			// 
			this.sourcePathTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.patchWorkerBindingSource, "SourcePath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.sourcePathTextBox.Location = new System.Drawing.Point(12, 64);
			this.sourcePathTextBox.Name = "sourcePathTextBox";
			this.sourcePathTextBox.Size = new System.Drawing.Size(329, 20);
			this.sourcePathTextBox.TabIndex = 5;
			// 
			// patchWorkerBindingSource
			// 
			this.patchWorkerBindingSource.DataSource = typeof(global::Zalrenix.Patching.PatchWorker);
			// 
			// sourcePathButton
			// 
			this.sourcePathButton.Location = new System.Drawing.Point(347, 62);
			this.sourcePathButton.Name = "sourcePathButton";
			this.sourcePathButton.Size = new System.Drawing.Size(25, 23);
			this.sourcePathButton.TabIndex = 6;
			this.sourcePathButton.Text = "...";
			this.sourcePathButton.UseVisualStyleBackColor = true;
			this.sourcePathButton.Click += new System.EventHandler(this.sourcePathButton_Click);
			// 
			// targetPathButton
			// 
			this.targetPathButton.Location = new System.Drawing.Point(347, 101);
			this.targetPathButton.Name = "targetPathButton";
			this.targetPathButton.Size = new System.Drawing.Size(25, 23);
			this.targetPathButton.TabIndex = 9;
			this.targetPathButton.Text = "...";
			this.targetPathButton.UseVisualStyleBackColor = true;
			this.targetPathButton.Click += new System.EventHandler(this.targetPathButton_Click);
			// 
			// targetPathTextBox
			// 
			this.targetPathTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.patchWorkerBindingSource, "TargetPath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.targetPathTextBox.Location = new System.Drawing.Point(12, 103);
			this.targetPathTextBox.Name = "targetPathTextBox";
			this.targetPathTextBox.Size = new System.Drawing.Size(329, 20);
			this.targetPathTextBox.TabIndex = 8;
			// 
			// targetPathLabel
			// 
			this.targetPathLabel.AutoSize = true;
			this.targetPathLabel.Location = new System.Drawing.Point(9, 87);
			this.targetPathLabel.Name = "targetPathLabel";
			this.targetPathLabel.Size = new System.Drawing.Size(57, 13);
			this.targetPathLabel.TabIndex = 7;
			this.targetPathLabel.Text = "&Target File";
			// 
			// patchPathButton
			// 
			this.patchPathButton.Location = new System.Drawing.Point(347, 140);
			this.patchPathButton.Name = "patchPathButton";
			this.patchPathButton.Size = new System.Drawing.Size(25, 23);
			this.patchPathButton.TabIndex = 12;
			this.patchPathButton.Text = "...";
			this.patchPathButton.UseVisualStyleBackColor = true;
			this.patchPathButton.Click += new System.EventHandler(this.patchPathButton_Click);
			// 
			// patchPathTextBox
			// 
			this.patchPathTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.patchWorkerBindingSource, "PatchPath", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.patchPathTextBox.Location = new System.Drawing.Point(12, 142);
			this.patchPathTextBox.Name = "patchPathTextBox";
			this.patchPathTextBox.Size = new System.Drawing.Size(329, 20);
			this.patchPathTextBox.TabIndex = 11;
			// 
			// patchPathLabel
			// 
			this.patchPathLabel.AutoSize = true;
			this.patchPathLabel.Location = new System.Drawing.Point(9, 126);
			this.patchPathLabel.Name = "patchPathLabel";
			this.patchPathLabel.Size = new System.Drawing.Size(54, 13);
			this.patchPathLabel.TabIndex = 10;
			this.patchPathLabel.Text = "&Patch File";
			// 
			// poolNameTextBox
			// 
			this.poolNameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.patchWorkerBindingSource, "PoolName", true));
			this.poolNameTextBox.Location = new System.Drawing.Point(12, 25);
			this.poolNameTextBox.Name = "poolNameTextBox";
			this.poolNameTextBox.Size = new System.Drawing.Size(255, 20);
			this.poolNameTextBox.TabIndex = 1;
			// 
			// poolNameLabel
			// 
			this.poolNameLabel.AutoSize = true;
			this.poolNameLabel.Location = new System.Drawing.Point(9, 9);
			this.poolNameLabel.Name = "poolNameLabel";
			this.poolNameLabel.Size = new System.Drawing.Size(59, 13);
			this.poolNameLabel.TabIndex = 0;
			this.poolNameLabel.Text = "&Pool Name";
			// 
			// patchIdTextBox
			// 
			this.patchIdTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.patchWorkerBindingSource, "PatchId", true));
			this.patchIdTextBox.Location = new System.Drawing.Point(273, 25);
			this.patchIdTextBox.Name = "patchIdTextBox";
			this.patchIdTextBox.Size = new System.Drawing.Size(68, 20);
			this.patchIdTextBox.TabIndex = 3;
			// 
			// patchIdLabel
			// 
			this.patchIdLabel.AutoSize = true;
			this.patchIdLabel.Location = new System.Drawing.Point(270, 9);
			this.patchIdLabel.Name = "patchIdLabel";
			this.patchIdLabel.Size = new System.Drawing.Size(47, 13);
			this.patchIdLabel.TabIndex = 2;
			this.patchIdLabel.Text = "Patch &Id";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(12, 239);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(360, 23);
			this.progressBar.TabIndex = 16;
			// 
			// operationComboBox
			// 
			this.operationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.operationComboBox.FormattingEnabled = true;
			this.operationComboBox.Location = new System.Drawing.Point(12, 181);
			this.operationComboBox.Name = "operationComboBox";
			this.operationComboBox.Size = new System.Drawing.Size(279, 21);
			this.operationComboBox.TabIndex = 14;
			// 
			// operationLabel
			// 
			this.operationLabel.AutoSize = true;
			this.operationLabel.Location = new System.Drawing.Point(9, 165);
			this.operationLabel.Name = "operationLabel";
			this.operationLabel.Size = new System.Drawing.Size(53, 13);
			this.operationLabel.TabIndex = 13;
			this.operationLabel.Text = "&Operation";
			// 
			// runButton
			// 
			this.runButton.Location = new System.Drawing.Point(297, 180);
			this.runButton.Name = "runButton";
			this.runButton.Size = new System.Drawing.Size(75, 23);
			this.runButton.TabIndex = 15;
			this.runButton.Text = "&Run";
			this.runButton.UseVisualStyleBackColor = true;
			this.runButton.Click += new System.EventHandler(this.runButton_Click);
			// 
			// PatchWorkerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 274);
			this.Controls.Add(this.runButton);
			this.Controls.Add(this.operationLabel);
			this.Controls.Add(this.operationComboBox);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.patchIdTextBox);
			this.Controls.Add(this.patchIdLabel);
			this.Controls.Add(this.poolNameTextBox);
			this.Controls.Add(this.poolNameLabel);
			this.Controls.Add(this.patchPathButton);
			this.Controls.Add(this.patchPathTextBox);
			this.Controls.Add(this.patchPathLabel);
			this.Controls.Add(this.targetPathButton);
			this.Controls.Add(this.targetPathTextBox);
			this.Controls.Add(this.targetPathLabel);
			this.Controls.Add(this.sourcePathButton);
			this.Controls.Add(this.sourcePathTextBox);
			this.Controls.Add(this.sourcePathLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "PatchWorkerForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Patch Client";
			((System.ComponentModel.ISupportInitialize)(this.patchWorkerBindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label sourcePathLabel;
		private System.Windows.Forms.TextBox sourcePathTextBox;
		private System.Windows.Forms.Button sourcePathButton;
		private System.Windows.Forms.Button targetPathButton;
		private System.Windows.Forms.TextBox targetPathTextBox;
		private System.Windows.Forms.Label targetPathLabel;
		private System.Windows.Forms.Button patchPathButton;
		private System.Windows.Forms.TextBox patchPathTextBox;
		private System.Windows.Forms.Label patchPathLabel;
		private System.Windows.Forms.TextBox poolNameTextBox;
		private System.Windows.Forms.Label poolNameLabel;
		private System.Windows.Forms.TextBox patchIdTextBox;
		private System.Windows.Forms.Label patchIdLabel;
		private System.Windows.Forms.BindingSource patchWorkerBindingSource;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ComboBox operationComboBox;
		private System.Windows.Forms.Label operationLabel;
		private System.Windows.Forms.Button runButton;
	}
}
