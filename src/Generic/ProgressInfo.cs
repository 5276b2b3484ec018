namespace StockPlugins.Generic
{
	/// <summary>
	/// What a background worker reports with each step: the dialog's caption, the current stage
	/// and the item being worked on.
	/// </summary>
	public class ProgressInfo
	{
		public ProgressInfo(string caption, string status, string detail)
		{
			this.Caption = caption;
			this.Status = status;
			this.Detail = detail;
		}

		public string Caption { get; private set; }
		public string Status { get; private set; }
		public string Detail { get; private set; }
	}
}
