/*
 * Window that runs an HTTP or MQ connection check on a background task and shows its progress. The
 * checker gets this form as its alert target, and every text update is marshalled to the UI thread
 * with Invoke. Loading the form starts a check, and the start button stays disabled until that
 * check ends. Closing the form cancels a running check through the shared token source.
 */
namespace obveza.Transport
{
	using obveza.Mq;
	using obveza.Tools;
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	public class CheckConnectionForm : Form, IAlert
	{
		private readonly Protocols _protocol;
		private readonly HttpCheckParameters _httpConnectionParameters;
		private readonly MqConnectionParameters _mqConnectionParameters;
		private readonly string _reservedHosts;
		private readonly CancellationTokenSource cancellationSource = new CancellationTokenSource();

		private Task _checkingTask;

		private System.ComponentModel.IContainer components;
		private TextBox _messagesTextbox;
		private Button _closeButton;
		private Button _startButton;

		public CheckConnectionForm(HttpCheckParameters connectionParameters, string reservedHosts)
			: this(reservedHosts)
		{
			_protocol = Protocols.HTTP;
			_httpConnectionParameters = connectionParameters;
		}

		public CheckConnectionForm(MqConnectionParameters connectionParameters, string reservedHosts)
			: this(reservedHosts)
		{
			_protocol = Protocols.MQ;
			_mqConnectionParameters = connectionParameters;
		}

		/// <summary>
		/// Both public constructors chain here first, so the controls exist before the protocol and
		/// parameters are set.
		/// </summary>
		private CheckConnectionForm(string reservedHosts)
		{
			_reservedHosts = reservedHosts;
			InitializeComponent();
		}

		private void CheckConnectionForm_Load(object sender, EventArgs e)
		{
			startChecking();
		}

		private void _startButton_Click(object sender, EventArgs e)
		{
			startChecking();
		}

		/// <summary>
		/// Cancels only while a check is running; the checkers' addAlertText then drops any further
		/// text.
		/// </summary>
		private void CheckConnectionForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (_checkingTask != null)
				cancellationSource.Cancel();
		}

		private void startChecking()
		{
			_startButton.Enabled = false;
			_checkingTask = Task.Run(() =>
			{
				if (_protocol == Protocols.HTTP)
				{
					var checker = new HttpConnectionChecker(_httpConnectionParameters, this);
					checker.CheckConnection(_reservedHosts, cancellationSource.Token);
				}
				else if (_protocol == Protocols.MQ)
				{
					var checker = new MqConnectionChecker(_mqConnectionParameters, this);
					checker.CheckConnection(_reservedHosts, cancellationSource.Token);
				}

				stopChecking();
			});
		}

		/// <summary>
		/// Runs on the background task. After a cancel the form is closing, so it disposes the
		/// token source and skips Invoke. Otherwise it re-enables the buttons on the UI thread.
		/// </summary>
		private void stopChecking()
		{
			_checkingTask = null;
			if (cancellationSource.IsCancellationRequested)
				cancellationSource.Dispose();
			else
				Invoke((Action)(() => _startButton.Enabled = _closeButton.Enabled = true));
		}

		public void ShowWindow(string caption, string messageText)
		{
			this.Invoke((Action)(() => this.Text = caption));
			AddMessageText(messageText);
		}

		public void AddMessageText(string text)
		{
			this.Invoke((Action)(() =>
			{
				_messagesTextbox.AppendText(text);
			}));
		}

		/// <summary>
		/// Does nothing, so the results stay visible until the user closes the form.
		/// </summary>
		public void HideWindow() { }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckConnectionForm));
			_messagesTextbox = new TextBox();
			_closeButton = new Button();
			_startButton = new Button();
			this.SuspendLayout();
			// 
			// _messagesTextbox
			// 
			resources.ApplyResources(_messagesTextbox, "_messagesTextbox");
			_messagesTextbox.Name = "_messagesTextbox";
			_messagesTextbox.ReadOnly = true;
			// 
			// _closeButton
			// 
			resources.ApplyResources(_closeButton, "_closeButton");
			_closeButton.DialogResult = DialogResult.Cancel;
			_closeButton.Name = "_closeButton";
			_closeButton.UseVisualStyleBackColor = true;
			// 
			// _startButton
			// 
			resources.ApplyResources(_startButton, "_startButton");
			_startButton.Name = "_startButton";
			_startButton.UseVisualStyleBackColor = true;
			_startButton.Click += new EventHandler(_startButton_Click);
			// 
			// CheckConnectionForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = _closeButton;
			this.Controls.Add(_startButton);
			this.Controls.Add(_closeButton);
			this.Controls.Add(_messagesTextbox);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "CheckConnectionForm";
			this.TopMost = true;
			this.FormClosing += new FormClosingEventHandler(CheckConnectionForm_FormClosing);
			this.Load += new EventHandler(CheckConnectionForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		bool IAlert.IsDisposed => IsDisposed;

		private enum Protocols
		{
			HTTP,
			MQ
		}
	}
}
