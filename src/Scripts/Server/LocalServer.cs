/*
 * Runs the game server inside the client process. Init routes client calls through a
 * ServerServiceWrapper around LocalServerService and routes remote calls through a proxy on the
 * NetworkCore client. Update pumps network messages and queued work each frame, and Shutdown tears
 * both down.
 */
using System;
using System.Collections.Generic;
using Gravity.Farm;

namespace Gravity.Farm
{
	public class LocalServer : IServer
	{
		private NetworkCore networkClient;

		private LocalServerService localServerService;
		private ServerServiceWrapper serverServiceWrapper;

		public void Init()
		{
			networkClient = NetworkCore.Instance;
			ClientService clientService = ClientService.Instance;
			ClientNetworkService clientNetworkService = ClientNetworkService.Instance;
			ServerNetworkServiceProxy remoteServerService = new ServerNetworkServiceProxy(networkClient.Client);

			localServerService = LocalServerService.Instance;
			localServerService.clientService = clientService;
			localServerService.remoteServerService = remoteServerService;
			localServerService.Init();

			serverServiceWrapper = new ServerServiceWrapper(localServerService);

			clientNetworkService.ServerService = remoteServerService;
			clientService.ServerService = serverServiceWrapper;

			// Existing handlers are cleared first, so only the client network service's handlers
			// answer incoming messages.
			networkClient.Handlers.ClearHandler();
			networkClient.Handlers.AddHandlers(clientNetworkService.handlers);
		}

		public void Update()
		{
			networkClient.GetMessage();

			// Queued actions run here on the caller's thread, after this frame's incoming messages
			// have been processed.
			Queue<Action> queue = serverServiceWrapper.GetQueue();
			while (queue.Count > 0)
			{
				queue.Dequeue()();
			}
		}

		public void Shutdown()
		{
			networkClient.Shutdown();

            localServerService.EndGame();
            localServerService.Shutdown();
        }
	}
}
