/*
 * Contract with one method that takes a string argument and returns a string.
 */
namespace TALBEZO.Interfaces
{
    public interface ICaminhoBanco
    {
        string GetCaminho(string nomeArquivoBanco);
    }
}
