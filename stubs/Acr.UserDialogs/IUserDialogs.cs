// Stand-in for Acr.UserDialogs' IUserDialogs: only the dialog calls this app makes.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        /// <summary>
        /// Returns nothing here, while the library's Alert returns an IDisposable.
        /// </summary>
        void Alert(string message, string title, string okText);

        Task AlertAsync(string message, string title, string okText);

        void ActionSheet(ActionSheetConfig config);

        void Prompt(PromptConfig config);

        IProgressDialog Progress(ProgressDialogConfig config);
    }

    public interface IProgressDialog
    {
        string Title { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }
}
