using System;

namespace obveza.Tools
{
    /// <summary>
    /// A message window that stays on top: shown with a caption and text, added to, hidden and
    /// disposed by its owner.
    /// </summary>
    public interface IAlert : IDisposable
    {
        void ShowWindow(string caption, string text);
        void HideWindow();
        void AddMessageText(string text);
        bool IsDisposed { get; }
    }

    public interface IAlertProducer
    {
        IAlert CreateAlert();
    }
}
