namespace UiInterface
{
    /// <summary>
    /// The UI plug-in as the start drives it: InitAp with the app folder, then RunUi.
    /// </summary>
    public interface IUiDll
    {
        bool InitAp(string strCurrentPath);

        void RunUi();
    }
}
