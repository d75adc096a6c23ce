using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace VConnect.Tests
{
    /// <summary>The VConnect API stand-in, started in this process on a free port with the state of its data.json.</summary>
    public sealed class Api : IDisposable
    {
        public const string Subscription = "2f6c1d7e-8a4b-4c3d-9e5f-a1b2c3d4e5f6";
        public const string SubscriptionUser = "owner@contoso.example";

        private readonly VConnectServer.Server server;

        public Api()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new VConnectServer.Server(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
        }

        public int Port { get; }

        public string Endpoint => "http://127.0.0.1:" + Port + "/";

        /// <summary>Runs a command with the admin's endpoint and credentials.</summary>
        public string Admin(params string[] args) => Tool.Run(AdminArgs(args));

        /// <summary>Runs a tenant command directly against the endpoint, as the subscription's user.</summary>
        public string Tenant(params string[] args) => Tool.Run(TenantArgs(args));

        public string[] AdminArgs(params string[] args)
        {
            return args.Concat(new[] { "/VConnectApiEndpoint:" + Endpoint, "/VConnectApiUserName:admin", "/VConnectApiPassword:vconnect" }).ToArray();
        }

        public string[] TenantArgs(params string[] args)
        {
            return AdminArgs(args.Concat(new[] { "/SubscriptionId:" + Subscription, "/SubscriptionUser:" + SubscriptionUser }).ToArray());
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }
}
