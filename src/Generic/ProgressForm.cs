using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace StockPlugins.Generic
{
	/// <summary>
	/// Runs a background worker behind a progress bar. Each report advances the bar by one step and
	/// shows its ProgressInfo; with no total the bar only shows that work goes on.
	/// </summary>
	public partial class ProgressForm : Form
	{
		private BackgroundWorker worker;
		private bool cancelled;
		private Exception error;

		private ProgressForm(BackgroundWorker worker, int total)
		{
			InitializeComponent();

			this.worker = worker;
			if (total > 0)
				progressBar.Maximum = total;
			else
				progressBar.Style = ProgressBarStyle.Marquee;

			worker.ProgressChanged += OnProgressChanged;
			worker.RunWorkerCompleted += OnWorkerCompleted;
			buttonCancel.Click += (sender, e) => Cancel();
		}

		/// <summary>
		/// Returns OK when the worker ran to its end, Cancel when the user cancelled it. An exception
		/// of the worker is thrown again here.
		/// </summary>
		public static DialogResult ShowProgress(BackgroundWorker worker, int total)
		{
			using (var f = new ProgressForm(worker, total))
			{
				var result = f.ShowDialog();
				if (f.error != null)
					throw new TargetInvocationException(f.error);
				return result;
			}
		}

		/// <summary>
		/// The worker starts once the window exists, so that its reports, which come from several
		/// threads, reach the window's thread.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Closing the window cancels the worker; the window closes when the worker has stopped.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (worker.IsBusy)
			{
				Cancel();
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		private void Cancel()
		{
			cancelled = true;
			buttonCancel.Enabled = false;
			worker.CancelAsync();
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (progressBar.Style != ProgressBarStyle.Marquee && progressBar.Value < progressBar.Maximum)
				progressBar.Value++;

			var info = e.UserState as ProgressInfo;
			if (info != null)
			{
				Text = info.Caption;
				labelStatus.Text = info.Status;
				labelDetail.Text = info.Detail;
			}
		}

		private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			error = e.Error;
			DialogResult = cancelled || e.Cancelled || e.Error != null ? DialogResult.Cancel : DialogResult.OK;
		}
	}
}
