/*
 * Contract with one method that shows a given text message.
 */
namespace TALBEZO
{
    public interface IToast
    {
        void Show(string message);
    }
}
