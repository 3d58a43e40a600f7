using System;
using System.Drawing;
using System.Windows.Forms;

using obveza.Tools;
using uarm.Cfg;

namespace uarm.Admin
{
	/// <summary>
	/// Builds the address of one gate channel from its parts: a folder (file://), an MQ queue
	/// (wmq://host:port/channel/qm/queue) or an AMQP queue (amqp[s]://host:port/queue). The page
	/// keeps one instance: set the type, parse the current address, show it, then take the result.
	/// </summary>
	public class SourceEditDialog : Form
	{
		public const int DefaultAmqpPort = 5672;
		public const int DefaultAmqpsPort = 5671;

		private InterfaceType interfaceType = InterfaceType.File;
		private bool ssl;
		private Uri result;

		private Panel pFile;
		private Panel pMq;
		private Panel pAmqp;
		internal TextBox tbFolder;
		internal TextBox tbMqHost;
		internal NumericUpDown nudMqPort;
		internal TextBox tbMqChannel;
		internal TextBox tbMqManager;
		internal TextBox tbMqQueue;
		internal TextBox tbAmqpHost;
		internal NumericUpDown nudAmqpPort;
		internal TextBox tbAmqpQueue;
		private ErrorProvider error;

		public SourceEditDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(440, 215);
			error = new ErrorProvider();
			error.ContainerControl = this;

			pFile = NewPanel();
			tbFolder = PageControls.AddText(pFile, "Каталог", 130, 10, 250);
			PageControls.AddButton(pFile, "...", 385, 8, 30, bFolder_Click);

			pMq = NewPanel();
			tbMqHost = PageControls.AddText(pMq, "Сервер", 130, 10, 250);
			nudMqPort = PageControls.AddNumber(pMq, "Порт", 130, 40, 1, 65535);
			tbMqChannel = PageControls.AddText(pMq, "Канал", 130, 70, 250, 20);
			tbMqManager = PageControls.AddText(pMq, "Менеджер очередей", 130, 100, 250, 48);
			tbMqQueue = PageControls.AddText(pMq, "Очередь", 130, 130, 250, 48);

			pAmqp = NewPanel();
			tbAmqpHost = PageControls.AddText(pAmqp, "Сервер", 130, 10, 250);
			nudAmqpPort = PageControls.AddNumber(pAmqp, "Порт", 130, 40, 1, 65535);
			tbAmqpQueue = PageControls.AddText(pAmqp, "Очередь", 130, 70, 250);

			PageControls.SetupDialog(this, 210, 175, bOK_Click);
			Name = "SourceEditDialog";
			Text = "Ресурс";
			ResumeLayout(false);
		}

		private Panel NewPanel()
		{
			Panel p = new Panel();
			p.Location = new Point(0, 0);
			p.Size = new Size(440, 165);
			Controls.Add(p);
			return p;
		}

		public void SetSourceInterfaceType(InterfaceType type)
		{
			SetSourceInterfaceType(type, false);
		}

		/// <summary>
		/// ssl picks amqps for an AMQP address; the other types ignore it. The SVK types have
		/// their addresses on the SVK page; any type but a queue one is edited as a folder.
		/// </summary>
		public void SetSourceInterfaceType(InterfaceType type, bool ssl)
		{
			interfaceType = type;
			this.ssl = ssl;
			pFile.Visible = type != InterfaceType.MQ && type != InterfaceType.Amqp;
			pMq.Visible = type == InterfaceType.MQ;
			pAmqp.Visible = type == InterfaceType.Amqp;
			Text = type == InterfaceType.MQ ? "Очередь MQ" : type == InterfaceType.Amqp ? (ssl ? "Очередь AMQPS" : "Очередь AMQP") : "Каталог";
		}

		/// <summary>
		/// Fills the boxes of the current type. A null address clears them; a relative one is
		/// taken as a folder path.
		/// </summary>
		public void ParseUriToUi(Uri uri)
		{
			error.Clear();
			tbFolder.Text = tbMqHost.Text = tbMqChannel.Text = tbMqManager.Text = tbMqQueue.Text = tbAmqpHost.Text = tbAmqpQueue.Text = "";
			nudMqPort.Value = 1414;
			nudAmqpPort.Value = ssl ? DefaultAmqpsPort : DefaultAmqpPort;
			result = uri;
			if (uri == null)
				return;
			if (!uri.IsAbsoluteUri)
			{
				tbFolder.Text = uri.OriginalString;
				return;
			}
			string[] segments = uri.AbsolutePath.Trim('/').Split('/');
			switch (uri.Scheme.ToLower())
			{
				case "file":
					tbFolder.Text = uri.LocalPath;
					break;
				case "wmq":
					tbMqHost.Text = uri.Host;
					if (uri.Port > 0) nudMqPort.Value = uri.Port;
					tbMqChannel.Text = Uri.UnescapeDataString(segments[0]);
					tbMqManager.Text = segments.Length > 1 ? Uri.UnescapeDataString(segments[1]) : "";
					tbMqQueue.Text = segments.Length > 2 ? Uri.UnescapeDataString(segments[2]) : "";
					break;
				case "amqp":
				case "amqps":
					tbAmqpHost.Text = uri.Host;
					if (uri.Port > 0) nudAmqpPort.Value = uri.Port;
					tbAmqpQueue.Text = Uri.UnescapeDataString(segments[0]);
					break;
			}
		}

		/// <summary>
		/// The address built on OK; null when the boxes were left empty. After Cancel it is the
		/// address last parsed.
		/// </summary>
		public Uri GetUriOrDefault()
		{
			return result;
		}

		private void bFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = LocalizedFolderBrowserDialog.Create();
			fbd.SelectedPath = tbFolder.Text;
			if (fbd.ShowDialog(this) == DialogResult.OK)
				tbFolder.Text = fbd.SelectedPath;
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			if (BuildUri())
				DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Builds the address from the boxes of the current type into the result. False, with the
		/// empty boxes marked, when only some of the needed parts are given.
		/// </summary>
		internal bool BuildUri()
		{
			error.Clear();
			bool mq = interfaceType == InterfaceType.MQ, amqp = interfaceType == InterfaceType.Amqp;
			TextBox[] parts = mq ? new[] { tbMqHost, tbMqChannel, tbMqManager, tbMqQueue }
				: amqp ? new[] { tbAmqpHost, tbAmqpQueue } : new[] { tbFolder };
			bool any = false, all = true;
			foreach (TextBox tb in parts)
			{
				tb.Text = tb.Text.Trim();
				any |= tb.Text.Length > 0;
				all &= tb.Text.Length > 0;
			}
			if (!any)
			{
				result = null;
				return true;
			}
			if (!all)
			{
				foreach (TextBox tb in parts)
					if (tb.Text.Length == 0)
						error.SetError(tb, "Необходимо ввести значение");
				return false;
			}
			try
			{
				if (mq)
					result = new Uri(string.Format("wmq://{0}:{1}/{2}/{3}/{4}", tbMqHost.Text, nudMqPort.Value, tbMqChannel.Text, tbMqManager.Text, tbMqQueue.Text));
				else if (amqp)
					result = new Uri(string.Format("{0}://{1}:{2}/{3}", ssl ? "amqps" : "amqp", tbAmqpHost.Text, nudAmqpPort.Value, tbAmqpQueue.Text));
				else
					result = new Uri("file://" + tbFolder.Text);
			}
			catch (UriFormatException ex)
			{
				error.SetError(parts[0], ex.Message);
				return false;
			}
			return true;
		}
	}
}
