namespace Gravity.Farm
{
    /// <summary>
    /// A game server run inside the client: set up once, pumped every frame, torn down on quit.
    /// </summary>
    public interface IServer
    {
        void Init();
        void Update();
        void Shutdown();
    }
}
