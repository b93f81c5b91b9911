// Stand-in for Netcode for GameObjects, Unity Transport, Unity.Collections' fixed strings and Visual Scripting's
// IsDestroyed (not their code). One process, this peer only: no server or client is rebuilt. StartHost makes this
// peer host and client 0 and spawns its player; StartClient only names the address it would join. RPCs are plain
// calls that run here, on this peer's object.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class ClientRpcAttribute : Attribute { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [Serializable]
    public class NetworkVariable<T>
    {
        public T Value { get; set; }

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server) => Value = value;
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig = new();
        public Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;
        public bool IsHost { get; private set; }
        public bool IsServer { get; private set; }
        public ulong LocalClientId { get; private set; }

        void Awake() => Singleton = this;

        public bool StartHost()
        {
            IsHost = IsServer = true;
            LocalClientId = ServerClientId;
            Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnWithOwnership(LocalClientId);
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        public bool StartClient()
        {
            var data = GetComponent<Transports.UTP.UnityTransport>().ConnectionData;
            Debug.Log($"Client: connecting to {data.Address}:{data.Port} (no server in this stand-in)");
            return true;
        }

        public void Shutdown() => IsHost = IsServer = false;
    }

    public sealed class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }

        public void Spawn() => SpawnWithOwnership(NetworkManager.ServerClientId);

        public void SpawnWithOwnership(ulong clientId)
        {
            OwnerClientId = clientId;
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>()) b.OnNetworkSpawn();
        }

        public void Despawn() => Destroy(gameObject);
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        static NetworkManager Manager => NetworkManager.Singleton;
        public bool IsHost => Manager && Manager.IsHost;
        public bool IsServer => Manager && Manager.IsServer;
        public bool IsOwner => Manager && NetworkObject && NetworkObject.OwnerClientId == Manager.LocalClientId;
        public ulong OwnerClientId => NetworkObject ? NetworkObject.OwnerClientId : 0;
        public virtual void OnNetworkSpawn() { }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>Who may write the object's transform: the server when server-authoritative, else its owner.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
        public bool CanCommitToTransform => OnIsServerAuthoritative() ? IsServer : IsOwner;
    }

    /// <summary>Who may write the object's animator: the server when server-authoritative, else its owner.</summary>
    public class NetworkAnimator : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
        public bool CanCommitToAnimator => OnIsServerAuthoritative() ? IsServer : IsOwner;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        [Serializable]
        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }

        public ConnectionAddressData ConnectionData = new() { Address = "127.0.0.1", Port = 7777 };
    }
}

namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        readonly string value;
        public FixedString64Bytes(string source) => value = source;
        public static implicit operator FixedString64Bytes(string source) => new(source);
        public override string ToString() => value ?? "";
    }

    public struct FixedString4096Bytes
    {
        readonly string value;
        public FixedString4096Bytes(string source) => value = source;
        public static implicit operator FixedString4096Bytes(string source) => new(source);
        public override string ToString() => value ?? "";
    }
}

namespace Unity.VisualScripting
{
    public static class UnityObjectUtility
    {
        /// <summary>True for an object that was destroyed (a real reference that compares equal to null).</summary>
        public static bool IsDestroyed(this UnityEngine.Object target) => target is not null && target == null;
    }
}
