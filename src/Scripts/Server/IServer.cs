namespace Gravity.Farm
{
    /// <summary>
    /// A game server run inside the client: pumped every frame, torn down on quit.
    /// </summary>
    public interface IServer
    {
        void Update();
        void Shutdown();
    }
}
