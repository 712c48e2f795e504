/*
 * A dialog that edits a PatchWorker's paths, pool name and patch id through data binding, and runs
 * the operation picked from a list of every PatchWorker.Operation value. The run button disables
 * itself and hands the operation to the worker with success and error callbacks. A shared
 * completion step, marshalled onto the UI thread, then hides the progress bar, re-enables the
 * button and reloads the bindings. Progress events from the worker drive the bar and pump pending
 * messages, so the dialog keeps repainting during a run.
 */
using Zalrenix.Patching;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PatchClient
{
	public partial class PatchWorkerForm : Form
	{
		/// <summary>
		/// Set only by the constructor that takes a worker; the parameterless constructor leaves it
		/// null.
		/// </summary>
		PatchWorker patchWorker;
		bool doingProgressEvents;

		public PatchWorkerForm()
		{
			InitializeComponent();
			PopulateOperationComboBox();
		}

		public PatchWorkerForm(PatchWorker patchWorker)
			: this()
		{
			if (patchWorker == null)
			{
				throw new ArgumentNullException("patchWorker");
			}

			this.patchWorker = patchWorker;
			// Replaces the designer's type-only data source with this instance, so the bound text
			// boxes read and write its properties.
			patchWorkerBindingSource.DataSource = patchWorker;
			patchWorker.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(patchWorker_ProgressChanged);
			// A closed form takes no more progress, and the worker no longer holds it.
			FormClosed += (s, e) => patchWorker.ProgressChanged -= patchWorker_ProgressChanged;
		}

		void patchWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Invoke(new Action(() =>
				{
					// A negative percentage means unknown progress: for example, -1 shows a
					// marquee bar at 100, while 40 shows blocks at 40.
					var value = e.ProgressPercentage >= 0 ? e.ProgressPercentage : 100;
					progressBar.Style = e.ProgressPercentage < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
					progressBar.Value = value;
					Update();
					// Progress that comes in while the events run updates the bar without running
					// them again, so that many progress events don't nest until the stack overflows.
					if (!doingProgressEvents)
					{
						doingProgressEvents = true;
						Application.DoEvents();
						doingProgressEvents = false;
					}
				}));
		}

		private void PopulateOperationComboBox()
		{
			var operations = Enum.GetValues(typeof(PatchWorker.Operation));
			operationComboBox.Items.Clear();
			foreach (var operation in operations)
			{
				operationComboBox.Items.Add(operation);
			}

			if (operationComboBox.Items.Count > 0)
			{
				operationComboBox.SelectedIndex = 0;
			}
		}

		private string PickFile(FileDialog dialog, string fileName)
		{
			using (dialog)
			{
				dialog.FileName = fileName;
				// On cancel the dialog's name is ignored and the previous text comes back
				// unchanged.
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					return dialog.FileName;
				}
			}

			return fileName;
		}

		private void sourcePathButton_Click(object sender, EventArgs e)
		{
			sourcePathTextBox.Text = PickFile(new OpenFileDialog(), sourcePathTextBox.Text);
		}

		private void targetPathButton_Click(object sender, EventArgs e)
		{
			targetPathTextBox.Text = PickFile(new SaveFileDialog(), targetPathTextBox.Text);
		}

		private void patchPathButton_Click(object sender, EventArgs e)
		{
			patchPathTextBox.Text = PickFile(new SaveFileDialog(), patchPathTextBox.Text);
		}

		private void runButton_Click(object sender, EventArgs e)
		{
			PerformSelectedOperation();
		}

		private void PerformSelectedOperation()
		{
			var operation = (PatchWorker.Operation)operationComboBox.SelectedItem;
			runButton.Enabled = false;
			progressBar.Value = 0;
			progressBar.Show();

			Action onDone = new Action(() =>
			{
				Invoke(new Action(() =>
				{
					progressBar.Hide();
					runButton.Enabled = true;
					// Re-reads the worker's properties into the text boxes, for example the
					// PatchId that the create callback has just set.
					patchWorkerBindingSource.ResetBindings(false);
					Application.DoEvents();
				}));
			});

			try
			{
				patchWorker.PerformOperation(operation,
					(result) =>
				{
					// For the create operations the result is the new patch id, unboxed as an int.
					if (operation == PatchWorker.Operation.CreateFullPatch ||
						operation == PatchWorker.Operation.CreatePatch ||
						operation == PatchWorker.Operation.CreateDeltaPatch)
					{
						patchWorker.PatchId = (int)result;
					}

					onDone();
				},
					(error) =>
				{
					ShowError(error);
					onDone();
				});
			}
			catch (Exception ex)
			{
				ShowError(ex);
				onDone();
			}
		}

		private void ShowError(Exception error)
		{
			MessageBox.Show(error.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
