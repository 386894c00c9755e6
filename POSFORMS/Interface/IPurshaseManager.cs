using System;

namespace POS_FORMS.Interface
{
    /// <summary>
    /// Buys or restores the premium licence; Return is raised when a purchase or restore ends.
    /// </summary>
    public interface IPurshaseManager
    {
        EventHandler<object> Return { get; set; }
        void Init();
        void Buy();
        void Restore();
    }
}
