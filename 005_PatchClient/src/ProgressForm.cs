using System.Windows.Forms;

namespace PatchClient
{
	public partial class ProgressForm : Form
	{
		public ProgressForm()
		{
			InitializeComponent();
		}

		public string InfoText
		{
			get { return infoLabel.Text; }
			set { infoLabel.Text = value; }
		}

		/// <summary>
		/// A negative percentage shows a moving marquee bar at full value, as PatchWorkerForm does.
		/// </summary>
		public int Percentage
		{
			get { return progressBar.Value; }
			set
			{
				progressBar.Style = value < 0 ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
				progressBar.Value = value >= 0 ? value : 100;
			}
		}
	}
}
