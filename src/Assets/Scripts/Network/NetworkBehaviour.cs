using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Melvator.Attribute;
using Melvator.GameAction;
using Melvator.Response;
using Melvator.Types;
using JsonConverter = LanneRo.Convert.JsonConverter;

namespace Melvator.Network
{
    /// <summary>
    /// The request queue to the game server: actions wait in order, the ones not yet sent go in one
    /// RequestPacket to Define.GameServerURL with the session id, and each BatchedResponse goes back to its action.
    /// </summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        public const string RequestPath = "/Request";
        public const string SessionHeader = "SessionId";

        /// <summary>
        /// One action in the queue and, once the server has answered, its response.
        /// </summary>
        public class PendingRequest
        {
            public int PacketNumber;
            public ActionBase Action;
            public Type ResponseType;
            public ResponseBase Response;
            public bool IsSent;

            public bool IsDone
            {
                get
                {
                    return this.Response != null;
                }
            }
        }

        private static NetworkBehaviour instance;

        private readonly List<PendingRequest> queue = new List<PendingRequest>();
        private int packetNumber;
        private bool isSending;

        public static NetworkBehaviour Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
                }
                return instance;
            }
        }

        public string SessionId { get; set; }

        /// <summary>
        /// An error popup is open, so the next error shows none.
        /// </summary>
        public bool IsShowErrorPopup { get; set; }

        void Awake()
        {
            instance = this;
        }

        public void Init()
        {
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Converters = new List<Newtonsoft.Json.JsonConverter>
                {
                    new ObscuredIntConvert(), new ObscuredLongConvert(), new ObscuredUIntConvert(),
                    new ObscuredFloatConvert(), new ObscuredBoolConvert(), new ObscuredStringConvert(),
                },
            };
            this.queue.Clear();
            this.SessionId = null;
            this.IsShowErrorPopup = false;
        }

        /// <summary>
        /// Puts the action at the end of the queue; it is sent with the next packet.
        /// </summary>
        public PendingRequest Enqueue(ActionBase action, Type responseType)
        {
            var request = new PendingRequest { PacketNumber = ++this.packetNumber, Action = action, ResponseType = responseType };
            this.queue.Add(request);
            return request;
        }

        /// <summary>
        /// Takes the answered requests off the front of the queue.
        /// </summary>
        public void Dequeue()
        {
            while (this.queue.Count > 0 && this.queue[0].IsDone)
            {
                this.queue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Drops every request that is not answered yet (reconnect, logout).
        /// </summary>
        public void Clear()
        {
            foreach (var request in this.queue)
            {
                if (!request.IsDone)
                {
                    request.Response = CreateResponse(request.ResponseType, ResultType.NetworkException);
                }
            }
            this.queue.Clear();
        }

        void Update()
        {
            if (this.isSending)
            {
                return;
            }

            var packet = this.queue.FindAll(x => !x.IsSent);
            if (packet.Count > 0)
            {
                StartCoroutine(this.Send(packet));
            }
        }

        private IEnumerator Send(List<PendingRequest> packet)
        {
            this.isSending = true;
            var requestPacket = new RequestPacket { Requests = new List<BatchedRequest>() };
            foreach (var request in packet)
            {
                request.IsSent = true;
                requestPacket.Requests.Add(ToBatchedRequest(request));
            }

            var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
            if (!string.IsNullOrEmpty(this.SessionId))
            {
                headers[SessionHeader] = this.SessionId;
            }

            var www = new WWW(Define.GameServerURL + RequestPath, Encoding.UTF8.GetBytes(JsonConverter.ToJSON(requestPacket)), headers);
            yield return www;

            List<BatchedResponse> responses = null;
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    responses = JsonConverter.ToObject<List<BatchedResponse>>(www.text);
                }
                catch (Exception e)
                {
                    Log.Logger.Instance.LogException("NetworkBehaviour", e, www.text);
                }
            }
            else
            {
                Log.Logger.Instance.LogErrorFormat("NetworkBehaviour", "{0} {1}", Define.GameServerURL, www.error);
            }

            foreach (var request in packet)
            {
                var batched = responses == null ? null : responses.Find(x => x.PacketNumber == request.PacketNumber);
                ResponseBase response = null;
                if (batched != null)
                {
                    try
                    {
                        response = (ResponseBase)JsonConverter.ToObject(request.ResponseType, batched.ResponseJson);
                    }
                    catch (Exception e)
                    {
                        Log.Logger.Instance.LogException("NetworkBehaviour", e, www.text);
                    }
                }
                request.Response = response ?? CreateResponse(request.ResponseType, ResultType.NetworkException);
            }
            this.isSending = false;
        }

        private static BatchedRequest ToBatchedRequest(PendingRequest request)
        {
            var info = request.Action.GetType().GetCustomAttribute<ActionInfoAttribute>();
            var parameters = new Dictionary<string, string>();
            foreach (var property in JObject.FromObject(request.Action, JsonSerializer.CreateDefault()).Properties())
            {
                parameters[property.Name] = property.Value.ToString(Formatting.None);
            }
            return new BatchedRequest { PacketNumber = request.PacketNumber, RequestType = info.RequestType, Paramaters = parameters };
        }

        public static ResponseBase CreateResponse(Type responseType, ResultType result)
        {
            var response = (ResponseBase)Activator.CreateInstance(responseType);
            response.Result = result;
            return response;
        }
    }
}
