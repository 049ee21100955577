namespace Implode
{
    /// <summary>
    /// Receiver of dcGenericPopupView's OK and Cancel buttons (its m_pCallback).
    /// </summary>
    public interface dcGenericPopupDelegate
    {
        void popupOkPressed();
        void popupCancelPressed();
    }
}
