/*
 * Builds request messages for the gateway protocol, sends them over one TCP socket, and
 * reassembles the reply byte stream into frames. Every request method fills an 18-byte header and
 * a body on a message object, serialises it with GetBytes and passes the bytes to WriteAsyncData,
 * which starts an asynchronous send. Connect must succeed first, either called directly or through
 * the connecting constructor or SOLNELIOClientSet. StartReadAsyncData must then be called to begin
 * the receive loop, in which OnReceive keeps leftover bytes in oldBuffer and re-arms itself.
 * Complete frames go either to the caller's publish queue or to OnResponseData, and failures reach
 * OnException through CallException. All request methods share _transactionID, which advances by
 * one per message.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    public class SOLNELIOClient : IDisposable
    {
        #region event define
        /// <summary>
        /// Raised from OnReceive once for each complete frame that is not queued. The sender
        /// argument is DateTime.Now at dispatch, not this client, and the handler runs on the
        /// socket callback thread.
        /// </summary>
        public event ResponseData OnResponseData = null;
        /// <summary>
        /// Raised by CallException and by ConnectCheck. The sender argument is the
        /// SOLNELIOCommon.ExceptionFunction code as a byte, which is how a handler tells a disconnect
        /// from a send error or a framing error.
        /// </summary>
        public event ExceptionData OnException = null;
        #endregion

        // Flags
        private bool disposed = false;
        /// <summary>
        /// Serialises the methods that return a transaction ID, so the value they read and the
        /// value they write into the header belong to the same message. WriteAsyncData also takes
        /// this lock around BeginSend, and because Monitor locks are re-entrant the nested lock on
        /// the same thread does not block.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        /// Next header transaction ID. Each request post-increments it, so a message gets the
        /// current value and the field moves on by one. In the default unchecked context it wraps
        /// from uint.MaxValue to 0.
        /// </summary>
        private uint _transactionID = 0;
        /// <summary>
        /// Size in bytes of the receive buffer allocated per StartReadAsyncData call. One
        /// BeginReceive delivers at most this many bytes, and frames that arrive over several
        /// receives are assembled through oldBuffer.
        /// </summary>
        private const int BUFFERSIZE = 8192000;
        /// <summary>
        /// Bytes from earlier receives that do not yet form a complete frame. OnReceive puts them
        /// in front of the next chunk and replaces this array after every pass. It starts empty.
        /// </summary>
        private byte[] oldBuffer = new byte[0];
        /// <summary>
        /// Caller-owned queue for publish frames. It stays null when the connecting constructor
        /// fails or the parameterless constructor is used, and then every frame goes to
        /// OnResponseData. This class enqueues only while holding the queue's ICollection.SyncRoot.
        /// </summary>
        private Queue<PublishResponseClass> _publishSendQueue;
        /// <summary>
        /// Changed only by Connect and Dispose.
        /// </summary>
        private bool _isConnect = false;
        /// <summary>
        /// Null until Connect. CallException closes it and sets it to null on a Disconnect report;
        /// after that WriteAsyncData and StartReadAsyncData no longer use the socket, and their
        /// reports are dropped by CallException's early return.
        /// </summary>
        private Socket tcpAsyCl;
        
        #region Public Method
        /// <summary>
        /// Connects immediately. A failed connection does not throw, so callers must check
        /// IsConnect. The publish queue is stored only on success.
        /// </summary>
        public SOLNELIOClient(string ipAddress, ushort portNo, ushort recvTimeout, ushort sendTimeout,
                            Queue<PublishResponseClass> publishQueue)
        {
            if (Connect(ipAddress, portNo, recvTimeout, sendTimeout))
            {
                _publishSendQueue = publishQueue;
            }
        }
        /// <summary>
        /// Leaves the client unconnected; Connect or SOLNELIOClientSet must be called before any
        /// request is sent.
        /// </summary>
        public SOLNELIOClient()
        {
        }
        /// <summary>
        /// Does the same work as the connecting constructor but returns the outcome. On failure it
        /// returns false and leaves any previously stored queue in place.
        /// </summary>
        public bool SOLNELIOClientSet(string ipAddress, ushort portNo, ushort recvTimeout, ushort sendTimeout,
                            Queue<PublishResponseClass> publishQueue)
        {
            bool isConnected;
            if (Connect(ipAddress, portNo, recvTimeout, sendTimeout))
            {
                _publishSendQueue = publishQueue;
                isConnected = true;
            }
            else
                isConnected = false;

            return isConnected;
        }

        /// <summary>
        /// Dispose of the object
        /// </summary>
        public void Dispose()
        {
            //Clean up.
            Dispose(true);
            // Managed cleanup has already run, so the finalizer does not need to run as well.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the object by closing and cleaning up the socket.
        /// Note: Should also make a call to Dispose from the inherited class.
        /// </summary>
        /// <param name="disposing">True if managed objects are to be disposed otherwise false</param>
        protected virtual void Dispose(bool disposing)
        {
            // disposed is set once and never cleared, so only the first call touches the socket
            // and later calls do nothing.
            if (!disposed)
            {
                // When called from the finalizer with disposing false, the socket is left alone
                // and only the flag is set.
                if (disposing)
                {
                    //Free other managed objects here.
                    // Read once: the shutdown ends the pending receive, whose Disconnect report
                    // (CallException) may clear the field while this method still uses the socket.
                    Socket tcpAsyCl = this.tcpAsyCl;
                    if (tcpAsyCl != null)
                    {
                        if (tcpAsyCl.Connected)
                        {
                            // Shuts down both directions first, so the peer sees the end of the
                            // stream before the socket is released.
                            tcpAsyCl.Shutdown(SocketShutdown.Both);
                        }
                        // Released whether or not it is still connected.
                        tcpAsyCl.Close();
                        // Drops to false whenever a socket object existed, whether or not it was
                        // still connected.
                        _isConnect = false;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Runs only for instances that were never disposed. It passes false, so the socket is not
        /// touched on the finalizer thread.
        /// </summary>
        ~SOLNELIOClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// True from a successful Connect until Dispose. A Disconnect reported through
        /// CallException does not clear it, so it can still read true after the socket reference
        /// has been dropped.
        /// </summary>
        public bool IsConnect
        {
            get { return _isConnect; }
        }

        /// <summary>
        /// The value the next request will put in its header.
        /// </summary>
        public uint TransactionID
        {
            get { return _transactionID; }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Sends one health request that lists every tag in deviceTagList, each with target
        /// selector 0. Every tag array must hold at least 16 bytes, because the loop reads and
        /// copies exactly 16. An empty list sends a count of 0 and an empty request list.
        /// </summary>
        public void YG_DeviceHealth_Report_requestbyDeviceList(uint sessionID, List<byte[]> deviceTagList)
        {
            // *************(2.3.21 Device Health Report)******************
            SOLNELIODeviceHealthReportRequest deviceHealthReportRequest = new SOLNELIODeviceHealthReportRequest(1);

            // Every request in this class fills the header the same way: DataSize and HeaderCRC
            // are set to 0 here, and the request object's GetBytes produces the bytes that are
            // actually sent.
            deviceHealthReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            deviceHealthReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_DEVICE_HEALTH_REPORT_REQ;   //1
            deviceHealthReportRequest.Header.SessionID = sessionID;   //4
            // Post-increment: when _transactionID is 7, the header gets 7 and the field becomes 8.
            deviceHealthReportRequest.Header.TransactionID = _transactionID++;   //4
            deviceHealthReportRequest.Header.DataSize = 0;       //4
            deviceHealthReportRequest.Header.HeaderCRC = 0;      //4

            deviceHealthReportRequest.NumberOfDevices = (ushort)deviceTagList.Count;   //2

            // Replaces the list built by the constructor with one sized to the tags actually
            // passed.
            deviceHealthReportRequest.RequestList = new SOLNELIODeviceHealthRequest[deviceTagList.Count];

            for (int idx = 0; idx < deviceTagList.Count; idx++)
            {
                deviceHealthReportRequest.RequestList[idx]=new SOLNELIODeviceHealthRequest();
                deviceHealthReportRequest.RequestList[idx].TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_TAGID;  //1
                
                byte[] deviceTag = deviceTagList[idx];
                int tagSize=0;
                // The tag length is the number of bytes before the first zero within the 16-byte
                // field. "ABC" followed by zeros gives 3, and a tag with no zero byte in its first
                // 16 gives 16.
                for (int i = 0; i < 16; i++)
                {
                    if (deviceTag[i] == 0)
                    {
                        break;
                    }
                    else
                    {
                        tagSize++;
                    }
                }
                deviceHealthReportRequest.RequestList[idx].DeviceTagSize = (byte)tagSize;  //1
                // All 16 bytes are copied regardless of tagSize, so any bytes after the terminator
                // are sent as well.
                System.Array.Copy(deviceTag, 0,deviceHealthReportRequest.RequestList[idx].DeviceTag, 0, 16);               //16
            }

            byte[] requestByte = deviceHealthReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }
        /// <summary>
        /// Requests a schedule report for a device named by tag: selector 0, the tag text and an
        /// empty network address. deviceTag must hold at least 16 bytes, because exactly 16 are
        /// copied, while deviceTagSize only sets the recorded length.
        /// </summary>
        public void YG_Schedule_Report_requestbyTag(uint sessionID, 
                                            byte[] deviceTag, byte deviceTagSize)
        {
            // *************(2.3.19 Schedule Report)******************
            SOLNELIOScheduleReportRequest scheduleReportRequest = new SOLNELIOScheduleReportRequest();

            scheduleReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            scheduleReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SCHEDULE_REPORT_REQ;   //1
            scheduleReportRequest.Header.SessionID = sessionID;   //4
            scheduleReportRequest.Header.TransactionID = _transactionID++;   //4
            scheduleReportRequest.Header.DataSize = 0;       //4
            scheduleReportRequest.Header.HeaderCRC = 0;      //4

            scheduleReportRequest.TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_TAGID;  //1
            scheduleReportRequest.DeviceTag = new SOLNELIOVisibleString(deviceTagSize);
            System.Array.Copy(deviceTag, 0, scheduleReportRequest.DeviceTag.Text, 0, 16);               //16
            scheduleReportRequest.DeviceTag.Size = deviceTagSize;
            // A fresh address object, so the address field is defined even though the selector
            // picks the tag.
            scheduleReportRequest.NetworkAddress = new in6_Addr();          //16

            byte[] requestByte = scheduleReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }
        /// <summary>
        /// Requests the same report by network address: selector 1, an empty tag and the first 16
        /// bytes of networkAddress, which must therefore be at least 16 bytes long.
        /// </summary>
        public void YG_Schedule_Report_requestbyAddress(uint sessionID,
                                    byte[] networkAddress)
        {
            // *************(2.3.19 Schedule Report)******************
            SOLNELIOScheduleReportRequest scheduleReportRequest = new SOLNELIOScheduleReportRequest();

            scheduleReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            scheduleReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SCHEDULE_REPORT_REQ;   //1
            scheduleReportRequest.Header.SessionID = sessionID;   //4
            scheduleReportRequest.Header.TransactionID = _transactionID++;   //4
            scheduleReportRequest.Header.DataSize = 0;       //4
            scheduleReportRequest.Header.HeaderCRC = 0;      //4

            scheduleReportRequest.TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_ADDRESS;  //1
            scheduleReportRequest.DeviceTag = new SOLNELIOVisibleString(0);
            scheduleReportRequest.DeviceTag.Size = 0;
            System.Array.Copy(networkAddress, 0, scheduleReportRequest.NetworkAddress.Bytes, 0, 16);   //16

            byte[] requestByte = scheduleReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Sends a single subscription entry for one alert category under the given lease. The two
        /// booleans become bytes of 1 or 0, and subscriptionType is always 1.
        /// </summary>
        public void YG_AlertSubscription_request(uint sessionID, uint leaseID, 
                                                bool subscribe, bool enable, byte categoryType)
        {
            // *************(2.3.20 Alert Subscription)******************
            YGAlertSubscriptionRequestCategory alertSubscriptionRequest = new YGAlertSubscriptionRequestCategory(1);

            alertSubscriptionRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            alertSubscriptionRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_ALERT_SUBSCRIPTION_REQ;   //1
            alertSubscriptionRequest.Header.SessionID = sessionID;   //4
            alertSubscriptionRequest.Header.TransactionID = _transactionID++;   //4
            alertSubscriptionRequest.Header.DataSize = 0;       //4
            alertSubscriptionRequest.Header.HeaderCRC = 0;      //4

            alertSubscriptionRequest.LeaseID = leaseID;                               //4
            // Only entry 0 is filled, matching the single entry requested from the constructor.
            alertSubscriptionRequest.Subscription[0].subscriptionType = 1;
            if (subscribe)
                alertSubscriptionRequest.Subscription[0].subscribe = 1;
            else
                alertSubscriptionRequest.Subscription[0].subscribe = 0;
            if (enable)
                alertSubscriptionRequest.Subscription[0].enable = 1;
            else
                alertSubscriptionRequest.Subscription[0].enable = 0;
            alertSubscriptionRequest.Subscription[0].category = categoryType;

            byte[] requestByte = alertSubscriptionRequest.GetBytes();
            WriteAsyncData(requestByte);
        }
        /// <summary>
        /// Sends a client/server request of type 3 for one object attribute and returns the
        /// transaction ID placed in its header. The caller matches that ID against the reply that
        /// later arrives through OnResponseData.
        /// </summary>
        public uint GetClientServerStatus(uint sessionID, uint clientLeaseID, ushort ObjectID, ushort AttributeID,
                                           ushort AttrIndex1, ushort AttrIndex2, bool useCache, bool transferMode,
                                           bool transactionInfo)
        {
            lock (syncLock)
            {
                #region
                SOLNELIOClientServerRequest getRequest = new SOLNELIOClientServerRequest();
                // Read before the increment below, so the return value equals the header's
                // transaction ID. The lock stops another locked call from taking the same number
                // in between.
                uint transaction = _transactionID;
                if (transferMode)
                {
                    getRequest.TransferMode = 1;
                }
                else
                {
                    getRequest.TransferMode = 0;
                }

                // When requested, attaches 16 bytes of 0xFF as transaction info; otherwise the
                // info stays as the request object constructs it.
                if (transactionInfo)
                {
                    getRequest.GSTransactionInfo.TransactionInfoSize = 16;
                    getRequest.GSTransactionInfo.TransactionInfoData = new byte[16];
                    for (int i = 0; i < 16; i++)
                    {
                        getRequest.GSTransactionInfo.TransactionInfoData[i] = 0xff;
                    }
                }
                // *************(Client/Server Service)******************
                getRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                getRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_CLIENT_SERVER_REQ;   //1
                getRequest.Header.SessionID = sessionID;   //4
                getRequest.Header.TransactionID = _transactionID++;   //4
                getRequest.Header.DataSize = 0;       //4
                getRequest.Header.HeaderCRC = 0;      //4
                getRequest.LeaseID = clientLeaseID;                               //4
                // useCache is sent as the Buffer byte, 1 or 0.
                if (useCache)
                {
                    getRequest.Buffer = 1;
                }
                else
                {
                    getRequest.Buffer = 0;
                }

                // Request type 3 is what separates this read from the write (4) and execute (5)
                // requests, which use the same service type 10.
                getRequest.GSRequestData.RequestType = SOLNELIOCommon.GS_REQUEST_TYPE_READ;    //read client/Server
                getRequest.GSRequestData.ObjectID = ObjectID;
                getRequest.GSRequestData.AttributeID = AttributeID;
                getRequest.GSRequestData.AttrIndex1 = AttrIndex1;
                getRequest.GSRequestData.AttrIndex2 = AttrIndex2;

                byte[] requestByte = getRequest.GetBytes();

                // Async Send data
                WriteAsyncData(requestByte);

                return transaction;
                #endregion
            }
        }
        /// <summary>
        /// Opens a lease on one network device. It sends one address element with selector 1,
        /// remote port 2 and remote object 4, a lease period of 0 and empty connection info.
        /// networkAddress must hold at least 16 bytes. The work runs under syncLock but returns
        /// nothing.
        /// </summary>
        public void YG_Lease_request(uint sessionID, uint leaseID, short cb,
                                             byte staleLimit, byte[] networkAddress)
        {
            lock (syncLock)
            {
                // *************(2.3.8 Lease Service Request)******************
                int addressElementCount = 1;
                // The constructor receives the element count, and the loop below fills exactly
                // that many elements.
                SOLNELIOLeaseRequest leaseRequest = new SOLNELIOLeaseRequest(addressElementCount);

                leaseRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                leaseRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_REQ;   //1
                leaseRequest.Header.SessionID = sessionID;   //4
                leaseRequest.Header.TransactionID = _transactionID++;   //4
                leaseRequest.Header.DataSize = 0;       //4
                leaseRequest.Header.HeaderCRC = 0;      //4

                leaseRequest.LeaseID = leaseID;                  //4
                leaseRequest.LeasePeriod = 0;                       //4
                leaseRequest.LeaseType = SOLNELIOCommon.LEASE_TYPE_CLIENT;                     //1
                leaseRequest.ProtcolType = 0;                   //1
                leaseRequest.GSAddrListSize = (byte)addressElementCount;       //1

                for (int i = 0; i < addressElementCount; i++)
                {
                    // Each element keeps whatever the SOLNELIOLeaseRequest constructor gave it,
                    // except for the fields set here.
                    leaseRequest.GSAddrListElement[i].TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_ADDRESS;           //1     network device: 1
                    leaseRequest.GSAddrListElement[i].DeviceTag = new SOLNELIOVisibleString(0);//17
                    leaseRequest.GSAddrListElement[i].DeviceTag.Size = 0;
                    System.Array.Copy(networkAddress, 0, leaseRequest.GSAddrListElement[i].GSNetworkAddress.Bytes, 0, 16);    
                    leaseRequest.GSAddrListElement[i].RemotePort = SOLNELIOCommon.REMOTE_TSAP_ID;            //2     port: 2
                    leaseRequest.GSAddrListElement[i].RemoteObjectID = SOLNELIOCommon.REMOTE_OID;      //2     ID:4
                    leaseRequest.GSAddrListElement[i].LocalPort = SOLNELIOCommon.LOCAL_TSAP_ID;                //2
                    leaseRequest.GSAddrListElement[i].LocalObjectID = SOLNELIOCommon.LOCAL_OID;            //2
                }

                leaseRequest.GSLeaseParam = new SOLNELIOLeaseParameters();
                leaseRequest.GSLeaseParam.TransferMode = 0;    //1     
                leaseRequest.GSLeaseParam.UpdatePolicy = 0;    //1 
                leaseRequest.GSLeaseParam.PeriodOrComittedBurst = cb;  //2     cb: 8(Subscription), sec: 500(Publish)
                leaseRequest.GSLeaseParam.Stalelimit = staleLimit;      //1     stale limit: Publish: 3
                leaseRequest.GSLeaseParam.Phase = 0;                           //2
                leaseRequest.GSLeaseParam.ConnectionInfoSize = 0;   //2
                leaseRequest.GSLeaseParam.ConnectionInfo = new byte[0];

                // GetBytes(false) is used by every lease overload except the one that takes
                // CRCError from the caller.
                byte[] requestByte = leaseRequest.GetBytes(false);  //'CRC Error'

                // Async Send data
                WriteAsyncData(requestByte);
            }
        }
        /// <summary>
        /// Fully parameterised lease request in which every one of the AddressElementCount elements
        /// carries the same networkAddress. connectionInfoSize bytes of 0xFF are sent as connection
        /// info. This overload takes no lock, and the count is not capped here, unlike the two
        /// overloads that cap it at 255.
        /// </summary>
        public void YG_Lease_request(uint sessionID, uint leaseID, short cb,
                                             byte staleLimit, int AddressElementCount, byte[] networkAddress, byte protcolType,
                                             byte transferMode, byte phase, ushort connectionInfoSize, byte updatePolicy, uint leasePeriod)
        {
            // *************(2.3.8 Lease Service Request)******************
            var addressElementCount = AddressElementCount;
            SOLNELIOLeaseRequest leaseRequest = new SOLNELIOLeaseRequest(addressElementCount);

            leaseRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            leaseRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_REQ;   //1
            leaseRequest.Header.SessionID = sessionID;   //4
            leaseRequest.Header.TransactionID = _transactionID++;   //4
            leaseRequest.Header.DataSize = 0;       //4
            leaseRequest.Header.HeaderCRC = 0;      //4

            leaseRequest.LeaseID = leaseID;                  //4
            leaseRequest.LeasePeriod = leasePeriod;                       //4
            leaseRequest.LeaseType = SOLNELIOCommon.LEASE_TYPE_CLIENT;                     //1
            leaseRequest.ProtcolType = protcolType;                   //1
            leaseRequest.GSAddrListSize = (byte)addressElementCount;       //1

            for (int i = 0; i < addressElementCount; i++)
            {
                leaseRequest.GSAddrListElement[i].TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_ADDRESS;           //1     network device: 1
                leaseRequest.GSAddrListElement[i].DeviceTag = new SOLNELIOVisibleString(0);//17
                leaseRequest.GSAddrListElement[i].DeviceTag.Size = 0;
                System.Array.Copy(networkAddress, 0, leaseRequest.GSAddrListElement[i].GSNetworkAddress.Bytes, 0, 16);
                leaseRequest.GSAddrListElement[i].RemotePort = SOLNELIOCommon.REMOTE_TSAP_ID;            //2     port: 2
                leaseRequest.GSAddrListElement[i].RemoteObjectID = SOLNELIOCommon.REMOTE_OID;      //2     ID:4
                leaseRequest.GSAddrListElement[i].LocalPort = SOLNELIOCommon.LOCAL_TSAP_ID;                //2
                leaseRequest.GSAddrListElement[i].LocalObjectID = SOLNELIOCommon.LOCAL_OID;            //2
            }

            leaseRequest.GSLeaseParam = new SOLNELIOLeaseParameters();
            leaseRequest.GSLeaseParam.TransferMode = transferMode;    //1     
            leaseRequest.GSLeaseParam.UpdatePolicy = updatePolicy;    //1     updatePolicy
            leaseRequest.GSLeaseParam.PeriodOrComittedBurst = cb;  //2     cb: 8(Subscription), sec: 500(Publish)
            leaseRequest.GSLeaseParam.Stalelimit = staleLimit;      //1     stale limit: Publish: 3
            leaseRequest.GSLeaseParam.Phase = phase;                           //2
            leaseRequest.GSLeaseParam.ConnectionInfoSize = connectionInfoSize;   //2
            leaseRequest.GSLeaseParam.ConnectionInfo = new byte[connectionInfoSize];
            // The connection info content is always 0xFF and not taken from the caller; a size of
            // 0 sends none.
            for (int i = 0; i < connectionInfoSize; i++)
            {
                leaseRequest.GSLeaseParam.ConnectionInfo[i] = 0xff ;
            }

            byte[] requestByte = leaseRequest.GetBytes(false);

            // Async Send data
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Requests a lease of type 6 with lease ID 0 and up to 255 address elements. Each element
        /// gets only remote port 1 and an empty tag, so the selector, address and object IDs keep
        /// the constructor's values.
        /// </summary>
        public void YG_Lease_request(uint sessionID, short cb,
                                             byte staleLimit, int AddressElementCount )
        {
            // *************(2.3.8 Lease Service Request)******************
            var addressElementCount = (AddressElementCount >= 255) ? 255 : AddressElementCount;
            SOLNELIOLeaseRequest leaseRequest = new SOLNELIOLeaseRequest(addressElementCount);

            leaseRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            leaseRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_REQ;   //1
            leaseRequest.Header.SessionID = sessionID;   //4
            leaseRequest.Header.TransactionID = _transactionID++;   //4
            leaseRequest.Header.DataSize = 0;       //4
            leaseRequest.Header.HeaderCRC = 0;      //4

            // Lease ID 0 is sent as given.
            leaseRequest.LeaseID = 0;                  //4
            leaseRequest.LeasePeriod = 0;                       //4
            leaseRequest.LeaseType = SOLNELIOCommon.LEASE_TYPE_ALERT_SUBSCRIPTION;                     //1
            leaseRequest.ProtcolType = 0;                   //1
            leaseRequest.GSAddrListSize = (byte)addressElementCount;       //1

            for (int i = 0; i < addressElementCount; i++)
            {
                leaseRequest.GSAddrListElement[i].RemotePort = 1;            //2     port: 1
                leaseRequest.GSAddrListElement[i].DeviceTag = new SOLNELIOVisibleString(0);//17
            }

            leaseRequest.GSLeaseParam = new SOLNELIOLeaseParameters();
            leaseRequest.GSLeaseParam.TransferMode = 0;    //1     
            leaseRequest.GSLeaseParam.UpdatePolicy = 0;    //1     updatePolicy
            leaseRequest.GSLeaseParam.PeriodOrComittedBurst = cb;  //2     cb: 8(Subscription), sec: 500(Publish)
            leaseRequest.GSLeaseParam.Stalelimit = staleLimit;      //1     stale limit: Publish: 3
            leaseRequest.GSLeaseParam.Phase = 0;                           //2
            leaseRequest.GSLeaseParam.ConnectionInfoSize = 0;   //2
            leaseRequest.GSLeaseParam.ConnectionInfo = new byte[0];

            byte[] requestByte = leaseRequest.GetBytes(false);  //'CRC Error'

            // Async Send data
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Sends a session request that carries periodType as the session period and always uses
        /// network ID 1.
        /// </summary>
        public void YG_Session_request(uint sessionID, int periodType)
        {
            SOLNELIOSessionRequest sessionRequest = new SOLNELIOSessionRequest();

            sessionRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            sessionRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SESSION_REQ;   //1
            sessionRequest.Header.SessionID = sessionID;   //4
            sessionRequest.Header.TransactionID = _transactionID++;   //4
            sessionRequest.Header.DataSize = 0;       //4
            sessionRequest.Header.HeaderCRC = 0;      //4

            sessionRequest.SessionPeriod = periodType;   //4(sec)     *3, *10, *15

            sessionRequest.NetworkID = SOLNELIOCommon.SOLNELIO_NETWORK_ID;     //2
            sessionRequest.DataCRC = 0;           //4

            byte[] requestByte = sessionRequest.GetBytes();

            // Async Send data
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Variant of the session request that can send a fixed transaction ID, a chosen network
        /// ID, or a message made entirely of 0xFF bytes.
        /// </summary>
        public void YG_Session_request(uint sessionID, int periodType, bool changeTransactionID, ushort NetworkID, bool ErrorData)
        {
            SOLNELIOSessionRequest sessionRequest = new SOLNELIOSessionRequest();

            sessionRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            sessionRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SESSION_REQ;   //1
            sessionRequest.Header.SessionID = sessionID;   //4
            // 0x80000000 is written as given and the counter is not advanced, so the next request
            // uses the value the counter already holds.
            if (changeTransactionID)
            {
                sessionRequest.Header.TransactionID = 0x80000000;
            }
            else
            {
                sessionRequest.Header.TransactionID = _transactionID++;   //4
            }
            sessionRequest.Header.DataSize = 0;       //4
            sessionRequest.Header.HeaderCRC = 0;      //4

            sessionRequest.SessionPeriod = periodType;   //4(sec)     *3, *10, *15

            sessionRequest.NetworkID = NetworkID;     //2
            sessionRequest.DataCRC = 0;           //4

            byte[] requestByte = sessionRequest.GetBytes();
            // Overwrites every byte of the serialised message, header included, after GetBytes has
            // run. The gateway receives a message of the same length made only of 0xFF bytes.
            if (ErrorData)
            {
                for (int i = 0; i < requestByte.Length; i++)
                {
                    requestByte[i] = 0xFF;
                }

            }
            // Async Send data
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Sends only a header with service type 0x7E; any body is whatever the request object
        /// serialises by default.
        /// </summary>
        public void YG_SystemDiagnostics_request(uint sessionID)
        {
            SOLNELIOSystemDiagnosticsRequest requestMessage = new SOLNELIOSystemDiagnosticsRequest();

            requestMessage.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            requestMessage.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SYSTEMDIAGNOSTICS_REQ;   //1
            requestMessage.Header.SessionID = sessionID;   //4
            requestMessage.Header.TransactionID = _transactionID++;   //4
            requestMessage.Header.DataSize = 0;       //4
            requestMessage.Header.HeaderCRC = 0;      //4

            byte[] requestByte = requestMessage.GetBytes();

            // Async Send data
            WriteAsyncData(requestByte);
        }


        /// <summary>
        /// Sends only a header with service type 8.
        /// </summary>
        public void YG_Network_Health_Report_request(uint sessionID)
        {
            SOLNELIONetworkHealthReportRequest requestMessage = new SOLNELIONetworkHealthReportRequest();

            requestMessage.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            requestMessage.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_NETWORK_HEALTH_REPORT_REQ; //1
            requestMessage.Header.SessionID = sessionID;   //4
            requestMessage.Header.TransactionID = _transactionID++;   //4
            requestMessage.Header.DataSize = 0;       //4
            requestMessage.Header.HeaderCRC = 0;      //4

            byte[] requestByte = requestMessage.GetBytes();

            // Async Send data
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// With setErrorRequest false, sends selector 0 with a zeroed tag and address. With true,
        /// every body field is filled with 0xFF, so the selector and the tag length are both 255
        /// and the tag and address are all 0xFF bytes.
        /// </summary>
        public void YG_Device_List_Report_request(uint sessionID, bool setErrorRequest)
        {
            // *************(2.3.4 Device List Report)******************
            SOLNELIODeviceListReportRequest deviceListReportRequest = new SOLNELIODeviceListReportRequest();

            deviceListReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            deviceListReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_DEVICE_LIST_REPORT_REQ; //1
            deviceListReportRequest.Header.SessionID = sessionID;   //4
            deviceListReportRequest.Header.TransactionID = _transactionID++;   //4
            deviceListReportRequest.Header.DataSize = 0;       //4
            deviceListReportRequest.Header.HeaderCRC = 0;      //4

            if(!setErrorRequest)
            {
                deviceListReportRequest.TargetSelector = 0;  //1
                deviceListReportRequest.DeviceTagSize = 0;       //1
                for (int i = 0; i < 16; i++)
                {
                    deviceListReportRequest.DeviceTag[i] = 0;           //16
                    deviceListReportRequest.NetworkAddress[i] = 0;      //16
                }
            }
            else
            {
                deviceListReportRequest.TargetSelector = 0xFF;  //1
                deviceListReportRequest.DeviceTagSize = 0xFF;       //1
                for (int i = 0; i < 16; i++)
                {
                    deviceListReportRequest.DeviceTag[i] = 0xFF;           //16
                    deviceListReportRequest.NetworkAddress[i] = 0xFF;      //16
                }
            }
            deviceListReportRequest.DataCRC = 0;                  //4

            byte[] requestByte = deviceListReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Selects a device by tag or by address according to targetSelector. Both fields are
        /// zeroed first, so the one that is not selected is sent as zeros; any other selector value
        /// sends zeros in both.
        /// </summary>
        public void YG_Device_List_Report_request(uint sessionID, byte targetSelector, byte[] deviceSource)
        {
            // *************(2.3.4 Device List Report)******************
            SOLNELIODeviceListReportRequest deviceListReportRequest = new SOLNELIODeviceListReportRequest();

            deviceListReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            deviceListReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_DEVICE_LIST_REPORT_REQ; //1
            deviceListReportRequest.Header.SessionID = sessionID;   //4
            deviceListReportRequest.Header.TransactionID = _transactionID++;   //4
            deviceListReportRequest.Header.DataSize = 0;       //4
            deviceListReportRequest.Header.HeaderCRC = 0;      //4

            deviceListReportRequest.TargetSelector = targetSelector;  //1
            deviceListReportRequest.DeviceTagSize = 0;       //1
            for (int i = 0; i < 16; i++)
            {
                deviceListReportRequest.DeviceTag[i] = 0;           //16
                deviceListReportRequest.NetworkAddress[i] = 0;      //16
            }

            if(targetSelector== (int)SOLNELIOCommon.DeviceTargetSelect.DEVICE_TAG_SELECTION)
            {
                // The tag length is the whole length of deviceSource, so deviceSource must fit in
                // DeviceTag, whose first 16 entries the clearing loop above writes.
                deviceListReportRequest.DeviceTagSize = (byte)(deviceSource.Length);
                for (int i = 0; i < deviceSource.Length; i++)
                {
                    deviceListReportRequest.DeviceTag[i] = deviceSource[i];           //16
                }
            }
            else if(targetSelector == (int)SOLNELIOCommon.DeviceTargetSelect.DEVICE_ADDRESS_SELECTION)
            {
                // Address selection reads exactly 16 bytes, so deviceSource must be at least that
                // long.
                for (int i = 0; i < 16; i++)
                {
                    deviceListReportRequest.NetworkAddress[i] = deviceSource[i];      //16
                }
            }

            deviceListReportRequest.DataCRC = 0;                  //4

            byte[] requestByte = deviceListReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        public void YG_Device_List_Report_request(uint sessionID, byte headerVersion)
        {
            // *************(2.3.4 Device List Report)******************
            SOLNELIODeviceListReportRequest deviceListReportRequest = new SOLNELIODeviceListReportRequest();
            // Uses the caller's version byte in place of SOLNELIO_VERSION; the rest matches the
            // default list request.
            deviceListReportRequest.Header.Version = headerVersion;    //2
            deviceListReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_DEVICE_LIST_REPORT_REQ; //1
            deviceListReportRequest.Header.SessionID = sessionID;   //4
            deviceListReportRequest.Header.TransactionID = _transactionID++;   //4
            deviceListReportRequest.Header.DataSize = 0;       //4
            deviceListReportRequest.Header.HeaderCRC = 0;      //4

            deviceListReportRequest.TargetSelector = 0;  //1
            deviceListReportRequest.DeviceTagSize = 0;       //1
            for (int i = 0; i < 16; i++)
            {
                deviceListReportRequest.DeviceTag[i] = 0;           //16
                deviceListReportRequest.NetworkAddress[i] = 0;      //16
            }

            deviceListReportRequest.DataCRC = 0;                  //4

            byte[] requestByte = deviceListReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Sends only a header with service type 4.
        /// </summary>
        public void YG_Topology_Report_request(uint sessionID)
        {
            // *************(2.3.5 Topology Report)******************
            YGTopologyReportRequest topologyReportRequest = new YGTopologyReportRequest();

            topologyReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            topologyReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_TOPOLOGY_REPORT_REQ; //1
            topologyReportRequest.Header.SessionID = sessionID;   //4
            topologyReportRequest.Header.TransactionID = _transactionID++;   //4
            topologyReportRequest.Header.DataSize = 0;       //4
            topologyReportRequest.Header.HeaderCRC = 0;      //4

            byte[] requestByte = topologyReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Requests the neighbour health report for the device at networkAddress, using selector 1
        /// and an empty tag. networkAddress must be at least 16 bytes long.
        /// </summary>
        public void YG_Neighbour_Health_Report_request(uint sessionID, byte[] networkAddress)
        {
            // *************(2.3.20 Neighbour Health Report)******************
            SOLNELIONeighborHealthReportRequest neighborHealthReportRequest = new SOLNELIONeighborHealthReportRequest();

            neighborHealthReportRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            neighborHealthReportRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_NEIGHBOR_HEALTH_REPORT_REQ; //1
            neighborHealthReportRequest.Header.SessionID = sessionID;   //4
            neighborHealthReportRequest.Header.TransactionID = _transactionID++;   //4
            neighborHealthReportRequest.Header.DataSize = 0;       //4
            neighborHealthReportRequest.Header.HeaderCRC = 0;      //4

            neighborHealthReportRequest.TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_ADDRESS;  //1
            neighborHealthReportRequest.DeviceTag = new SOLNELIOVisibleString(0);
            neighborHealthReportRequest.DeviceTag.Size = 0;
            System.Array.Copy(networkAddress, 0, neighborHealthReportRequest.NetworkAddress.Bytes, 0, 16);               //16

            byte[] requestByte = neighborHealthReportRequest.GetBytes();
            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Lease request in which the type, ID, period, burst and stale limit all come from the
        /// caller. Every element targets networkAddress with remote port 2 and object 4, and
        /// CRCError is passed to GetBytes. It returns the header transaction ID without taking
        /// syncLock.
        /// </summary>
        public uint YG_Lease_request(uint sessionID, byte leaseType, uint leaseID, uint leasePeriod, byte[] networkAddress, short periodOrComittedBurst, byte leaseStalelimit, bool CRCError,
                                    int AddressElementCount)
        {
            // Read before the increment below, so the returned value equals the header value.
            uint transaction = _transactionID;

            // *************(2.3.8 Lease Service Request)******************
            var addressElementCount = (AddressElementCount >= 255) ? 255 : AddressElementCount;
            SOLNELIOLeaseRequest leaseRequest = new SOLNELIOLeaseRequest(addressElementCount);

            leaseRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
            leaseRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_REQ;   //1
            leaseRequest.Header.SessionID = sessionID;   //4
            leaseRequest.Header.TransactionID = _transactionID++;   //4
            leaseRequest.Header.DataSize = 0;       //4
            leaseRequest.Header.HeaderCRC = 0;      //4

            leaseRequest.LeaseID = leaseID;                  //4
            leaseRequest.LeasePeriod = leasePeriod;                       //4
            leaseRequest.LeaseType = leaseType;                     //1
            leaseRequest.ProtcolType = 0;                   //1
            leaseRequest.GSAddrListSize = (byte)addressElementCount;       //1

            for (int i = 0; i < addressElementCount; i++)
            {
                leaseRequest.GSAddrListElement[i].TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_ADDRESS;           //1     network device: 1
                leaseRequest.GSAddrListElement[i].DeviceTag = new SOLNELIOVisibleString(0);//17
                leaseRequest.GSAddrListElement[i].DeviceTag.Size = 0;
                System.Array.Copy(networkAddress, 0, leaseRequest.GSAddrListElement[i].GSNetworkAddress.Bytes, 0, 16);                  //16
                leaseRequest.GSAddrListElement[i].RemotePort = SOLNELIOCommon.REMOTE_TSAP_ID;            //2     port: 2
                leaseRequest.GSAddrListElement[i].RemoteObjectID = SOLNELIOCommon.REMOTE_OID;      //2     ID:4
                leaseRequest.GSAddrListElement[i].LocalPort = SOLNELIOCommon.LOCAL_TSAP_ID;                //2
                leaseRequest.GSAddrListElement[i].LocalObjectID = SOLNELIOCommon.LOCAL_OID;            //2
            }

            leaseRequest.GSLeaseParam = new SOLNELIOLeaseParameters();
            leaseRequest.GSLeaseParam.TransferMode = 0;    //1     
            leaseRequest.GSLeaseParam.UpdatePolicy = 0;    //1 
            leaseRequest.GSLeaseParam.PeriodOrComittedBurst = periodOrComittedBurst;  //2     cb: 8(Subscription), sec: 500(Publish)
            leaseRequest.GSLeaseParam.Stalelimit = leaseStalelimit;      //1     stale limit: Publish: 3
            leaseRequest.GSLeaseParam.Phase = 0;                           //2
            leaseRequest.GSLeaseParam.ConnectionInfoSize = 0;   //2
            leaseRequest.GSLeaseParam.ConnectionInfo = new byte[0];

            byte[] requestByte = leaseRequest.GetBytes(CRCError);  //'CRC Error'

            // Async Send data
            WriteAsyncData(requestByte);
            return transaction;
        }

        /// <summary>
        /// With isTimeSet true, sends command 1 with a TAI time of 0 seconds and 0 fraction. With
        /// false, sends command 0 and leaves TAItime as constructed. Both branches build the same
        /// header, so every call uses up one transaction ID.
        /// </summary>
        public void YG_GetTime_request(uint sessionID, bool isTimeSet)
        {
            SOLNELIOTimeServiceRequest timeRequest = new SOLNELIOTimeServiceRequest();
            if(isTimeSet) //Set time
            {
                timeRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                timeRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_TIME_REQ;   //1
                timeRequest.Header.SessionID = sessionID;   //4
                timeRequest.Header.TransactionID = _transactionID++;   //4
                timeRequest.Header.DataSize = 0;       //4
                timeRequest.Header.HeaderCRC = 0;      //4

                timeRequest.Command = 1;                                  //1    Set time
                timeRequest.TAItime.Second = 0;     //4
                timeRequest.TAItime.Fraction = 0;   //4
                timeRequest.DataCRC = 0;           //4
            }
            else // get time
            {
                timeRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                timeRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_TIME_REQ;   //1
                timeRequest.Header.SessionID = sessionID;   //4
                timeRequest.Header.TransactionID = _transactionID++;   //4
                timeRequest.Header.DataSize = 0;       //4
                timeRequest.Header.HeaderCRC = 0;      //4

                timeRequest.Command = 0;                   //Get time
                timeRequest.DataCRC = 0;           //4
            }
            byte[] requestByte = timeRequest.GetBytes();

            WriteAsyncData(requestByte);
        }

        /// <summary>
        /// Writes srcData to one object attribute as request type 4 and returns the header
        /// transaction ID. srcData must not be null, because its Length sizes the request. Buffer
        /// and TransferMode are always 0.
        /// </summary>
        public uint WriteClientServer(uint sessionID, uint clientLeaseID, ushort ObjectID, 
                                       ushort AttributeID, ushort AttrIndex1, ushort AttrIndex2,
                                       byte[] srcData )
        {
            lock (syncLock)
            {
                #region
                var dataSize = srcData.Length;
                SOLNELIOClientServerWriteRequest writeRequest = new SOLNELIOClientServerWriteRequest(dataSize);

                uint transaction = _transactionID;

                // *************(Client/Server Service)******************
                writeRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                writeRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_CLIENT_SERVER_REQ;   //1
                writeRequest.Header.SessionID = sessionID;   //4
                writeRequest.Header.TransactionID = _transactionID++;   //4
                writeRequest.Header.DataSize = 0;       //4
                writeRequest.Header.HeaderCRC = 0;      //4
                writeRequest.LeaseID = clientLeaseID;                               //4

                writeRequest.Buffer = 0;
                writeRequest.TransferMode = 0;

                writeRequest.GSRequestData.RequestType = SOLNELIOCommon.GS_REQUEST_TYPE_WRITE;    //write client/Server
                writeRequest.GSRequestData.ObjectID = ObjectID;
                writeRequest.GSRequestData.AttributeID = AttributeID;
                writeRequest.GSRequestData.AttrIndex1 = AttrIndex1;
                writeRequest.GSRequestData.AttrIndex2 = AttrIndex2;

                // RequestLen is a ushort, so srcData must stay within 65535 bytes for the recorded
                // length to equal the data length.
                writeRequest.GSRequestData.RequestLen = (ushort)(dataSize);
                writeRequest.GSRequestData.RequestData = srcData;

                byte[] requestByte = writeRequest.GetBytes();
                WriteAsyncData(requestByte);

                return transaction;
                #endregion
            }
        }

        /// <summary>
        /// Invokes MethodID on ObjectID with srcData as the argument bytes, as request type 5, and
        /// returns the header transaction ID. srcData must be non-null and within 65535 bytes, as
        /// in WriteClientServer.
        /// </summary>
        public uint ExecuteClientServer(uint sessionID, uint clientLeaseID, ushort ObjectID, ushort MethodID,
                                        byte[] srcData)
        {
            lock (syncLock)
            {
                #region
                var dataSize = srcData.Length;
                SOLNELIOClientServerExecuteRequest executeRequest = new SOLNELIOClientServerExecuteRequest(dataSize);

                uint transaction = _transactionID;

                // *************(Client/Server Service)******************
                executeRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                executeRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_CLIENT_SERVER_REQ;   //1
                executeRequest.Header.SessionID = sessionID;   //4
                executeRequest.Header.TransactionID = _transactionID++;   //4
                executeRequest.Header.DataSize = 0;       //4
                executeRequest.Header.HeaderCRC = 0;      //4
                executeRequest.LeaseID = clientLeaseID;                               //4

                executeRequest.Buffer = 0;
                executeRequest.TransferMode = 0;

                executeRequest.GSRequestData.RequestType = SOLNELIOCommon.GS_REQUEST_TYPE_EXECUTE;    //Execute client/Server
                executeRequest.GSRequestData.ObjectID = ObjectID;
                executeRequest.GSRequestData.MethodID = MethodID;
                executeRequest.GSRequestData.RequestLen = (ushort)(dataSize);
                executeRequest.GSRequestData.RequestData = srcData;

                byte[] requestByte = executeRequest.GetBytes();
                WriteAsyncData(requestByte);

                return transaction;
                #endregion
            }
        }

        /// <summary>
        /// Lease on a device named by tag: selector 0, the first deviceTagSize bytes of deviceTag
        /// in a visible string built with 16, an empty network address and the caller's remote
        /// port. It returns the header transaction ID, which is read and advanced under syncLock.
        /// </summary>
        public uint YG_Lease_request(uint sessionID, short cb,
                                             byte staleLimit, byte[] deviceTag, byte deviceTagSize, ushort remotePort)
        {
            lock (syncLock)
            {
                #region
                // *************(2.3.8 Lease Service Request)******************
                int addressElementCount = 1;
                SOLNELIOLeaseRequest leaseRequest = new SOLNELIOLeaseRequest(addressElementCount);

                uint transaction = _transactionID;

                leaseRequest.Header.Version = SOLNELIOCommon.SOLNELIO_VERSION;    //2
                leaseRequest.Header.ServiceType = (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_LEASE_REQ;   //1
                leaseRequest.Header.SessionID = sessionID;   //4
                leaseRequest.Header.TransactionID = _transactionID++;   //4
                leaseRequest.Header.DataSize = 0;       //4
                leaseRequest.Header.HeaderCRC = 0;      //4

                leaseRequest.LeaseID = 0;                  //4
                leaseRequest.LeasePeriod = 0;                       //4
                leaseRequest.LeaseType = SOLNELIOCommon.LEASE_TYPE_CLIENT;                     //1
                leaseRequest.ProtcolType = 0;                   //1
                leaseRequest.GSAddrListSize = (byte)addressElementCount;       //1

                for (int i = 0; i < addressElementCount; i++)
                {
                    leaseRequest.GSAddrListElement[i].TargetSelector = SOLNELIOCommon.TARGET_SELECTOR_TAGID;           //1     network device: 0
                    leaseRequest.GSAddrListElement[i].DeviceTag = new SOLNELIOVisibleString(16);//17
                    // Copies only deviceTagSize bytes, so deviceTag must hold at least that many
                    // and the count must fit the tag text.
                    System.Array.Copy(deviceTag, 0, leaseRequest.GSAddrListElement[i].DeviceTag.Text, 0, deviceTagSize);
                    leaseRequest.GSAddrListElement[i].DeviceTag.Size = deviceTagSize;
                    leaseRequest.GSAddrListElement[i].GSNetworkAddress = new in6_Addr();
                    leaseRequest.GSAddrListElement[i].RemotePort = remotePort;            //2     port: 2
                    leaseRequest.GSAddrListElement[i].RemoteObjectID = SOLNELIOCommon.REMOTE_OID;      //2     ID:4
                    leaseRequest.GSAddrListElement[i].LocalPort = SOLNELIOCommon.LOCAL_TSAP_ID;                //2
                    leaseRequest.GSAddrListElement[i].LocalObjectID = SOLNELIOCommon.LOCAL_OID;            //2
                }

                leaseRequest.GSLeaseParam = new SOLNELIOLeaseParameters();
                leaseRequest.GSLeaseParam.TransferMode = 0;    //1     
                leaseRequest.GSLeaseParam.UpdatePolicy = 0;    //1 
                leaseRequest.GSLeaseParam.PeriodOrComittedBurst = cb;  //2     cb: 8(Subscription), sec: 500(Publish)
                leaseRequest.GSLeaseParam.Stalelimit = staleLimit;      //1     stale limit: Publish: 3
                leaseRequest.GSLeaseParam.Phase = 0;                           //2
                leaseRequest.GSLeaseParam.ConnectionInfoSize = 0;   //2
                leaseRequest.GSLeaseParam.ConnectionInfo = new byte[0];

                byte[] requestByte = leaseRequest.GetBytes(false);  //'CRC Error'
                #endregion

                // Async Send data
                WriteAsyncData(requestByte);
                return transaction;
            }
        }

        /// <summary>
        /// Common error reporter. It returns without raising anything once tcpAsyCl is null, so
        /// only the first Disconnect report for a connection reaches OnException, and later reports
        /// from WriteAsyncData, StartReadAsyncData or OnReceive are dropped.
        /// </summary>
        internal void CallException(byte function, ExceptionDataEventArgs e)
        {
            // Read once: a report on another thread may clear the field while this one runs.
            Socket tcpAsyCl = this.tcpAsyCl;
            if (tcpAsyCl == null)
            {
                return;
            }

            //Check if disconnected then close connection
            if (function == (byte)SOLNELIOCommon.ExceptionFunction.Disconnect)
            {
                // Closing and dropping the socket stops later sends and receive starts through this
                // client. _isConnect keeps its value.
                tcpAsyCl.Close();
                this.tcpAsyCl = null;
            }

            if (OnException != null)
                OnException.Invoke(function, e);
        }
        #endregion

        #region Extra
        /// <summary>
        /// State object holding the socket and buffer for asynchronous receive
        /// </summary>
        private class AsyncStateObject
        {
            public Socket Socket;
            public byte[] ReceiveBuffer;

            /// <summary>
            /// The buffer is allocated once per instance. OnReceive passes the same instance to
            /// every re-armed receive, so one StartReadAsyncData call means one buffer of
            /// BUFFERSIZE bytes.
            /// </summary>
            public AsyncStateObject(Socket soc)
            {
                this.Socket = soc;
                this.ReceiveBuffer = new byte[BUFFERSIZE];
            }
        }
        /// <summary>
        /// OnReceive always sets Id to "Response Data", Function to ExceptionFunction.None and Data
        /// to exactly one frame, header included.
        /// </summary>
        public class ResponseDataEventArgs : EventArgs
        {
            public string Id { get; set; }
            public byte Function { get; set; }
            public byte[] Data { get; set; }

            public ResponseDataEventArgs()
            {

            }
        }
        /// <summary>
        /// Carries either an exception's message followed by its stack trace, or a fixed text for
        /// failures that did not come from an exception.
        /// </summary>
        public class ExceptionDataEventArgs : EventArgs
        {
            public string ExceptionMessage { get; set; }

            public ExceptionDataEventArgs()
            {

            }
        }

        /// <summary>
        /// Starts the receive loop and is meant to be called after a successful connect. Without a
        /// connected socket it reports a Disconnect instead of throwing.
        /// </summary>
        public void StartReadAsyncData()
        {
            if (tcpAsyCl != null && tcpAsyCl.Connected)
            {
                try
                {
                    AsyncStateObject s1 = new AsyncStateObject(tcpAsyCl);
                    // From here on, OnReceive runs on a callback thread for each completed receive
                    // and issues the next BeginReceive itself.
                    tcpAsyCl.BeginReceive(s1.ReceiveBuffer, 0, s1.ReceiveBuffer.Length, SocketFlags.None,
                                         new AsyncCallback(OnReceive), s1);
                }
                catch (SystemException e)
                {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                    ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                    eventArg.ExceptionMessage = e.Message.ToString() + e.StackTrace.ToString();
                    //Fire Exception
                    CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
                }
            }
            else
            {
                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                eventArg.ExceptionMessage = "Connection Lost";
                //Fire Exception
                CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
            }
        }
        #endregion

        #region Connection Methods
        /// <summary>
        /// Only disposes, so it always returns true. Because disposed stays set, a later Dispose or
        /// DisConnect does nothing.
        /// </summary>
        public bool DisConnect()
        {
            Dispose();
            return true;
        }
        /// <summary>
        /// Probes the endpoint with ConnectCheck. If ip is not a literal address, it resolves the
        /// name through DNS and takes the first address returned, then opens the real socket with
        /// the given timeouts and keep-alive settings. Any exception is written to Trace and
        /// becomes a false return with _isConnect false; nothing is rethrown.
        /// </summary>
        public bool Connect(string ip, ushort port, ushort recvTimeout, ushort sendTimeout)
        {
            bool isSucceed = true;

            // A failed probe has already raised SocketConnectionError through OnException, so this
            // path only records the state.
            if (!ConnectCheck(ip, port))
            {
                _isConnect = false;
                return false;
            }
            try
            {
                IPAddress address = ResolveAddress(ip);
                // The address family follows the resolved address, so an IPv6 literal gets an IPv6
                // socket.
                tcpAsyCl = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                // These socket timeouts are in milliseconds and apply to synchronous Send and
                // Receive calls; the asynchronous calls used by this class are not limited by
                // them.
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, sendTimeout);
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, recvTimeout);
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);
                tcpAsyCl.Connect(new IPEndPoint(address, port));
                // Windows tcp_keepalive layout of three 32-bit values: enabled 1, first probe
                // after 2000 ms idle, then probes every 200 ms. A silent loss of the gateway then
                // shows up as a receive error in OnReceive.
                byte[] keepAliveValues = new byte[12];
                BitConverter.GetBytes((UInt32)1).CopyTo(keepAliveValues, 0);
                BitConverter.GetBytes((UInt32)2000).CopyTo(keepAliveValues, 4);
                BitConverter.GetBytes((UInt32)200).CopyTo(keepAliveValues, 8);
                tcpAsyCl.IOControl(IOControlCode.KeepAliveValues, keepAliveValues, null);
                _isConnect = true;
            }
            catch(Exception error)
            {
                System.Diagnostics.Trace.WriteLine(error.Message.ToString() + error.StackTrace.ToString());
                if (tcpAsyCl != null)
                {
                    tcpAsyCl.Close();
                }
                _isConnect = false;
                isSucceed = false;
            }

            return isSucceed;
        }
        /// <summary>
        /// Makes a throwaway connection to check that something accepts on the address and port,
        /// waiting at most 5000 ms. A name is resolved as Connect resolves it, and the probe socket
        /// takes the address's family. On failure, a name that does not resolve included, it raises
        /// OnException directly with SocketConnectionError and a message of the form
        /// "[ip]-[port]", without going through CallException's null-socket check.
        /// </summary>
        public bool ConnectCheck(string ipString, ushort port)
        {
            Socket socket = null;
            IAsyncResult result = null;
            try
            {
                IPAddress ip = ResolveAddress(ipString);
                socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                result = socket.BeginConnect(ip, port, null, null);
                result.AsyncWaitHandle.WaitOne(5000, true);
            }
            catch (SocketException)
            {
            }
            // Success is read from socket.Connected after the wait rather than from the wait
            // result. The probe socket is closed in both branches.
            if (socket != null && socket.Connected)
            {
                socket.EndConnect(result);
                socket.Close();
                return true;
            }
            else
            {
                if (socket != null)
                {
                    socket.Close();
                }
                ExceptionDataEventArgs e = new ExceptionDataEventArgs();
                e.ExceptionMessage = string.Format("[{0}]-[{1}]", ipString, port);
                if (OnException != null)
                    OnException.Invoke((byte)SOLNELIOCommon.ExceptionFunction.SocketConnectionError, e);
                return false;
            }

        }

        /// <summary>
        /// An address literal as it is; a name gives the first address that DNS returns for it.
        /// Connect and ConnectCheck both resolve through here, so they reach the same endpoint.
        /// </summary>
        private static IPAddress ResolveAddress(string host)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address))
            {
                address = Dns.GetHostEntry(host).AddressList[0];
            }
            return address;
        }

        /// <summary>
        /// Common send path for every request. It starts one asynchronous send of the whole array
        /// and returns at once, so the caller learns of a failure only through OnException. Without
        /// a connected socket it reports a Disconnect and sends nothing.
        /// </summary>
        void WriteAsyncData(byte[] write_data)
        {
            if (tcpAsyCl != null && tcpAsyCl.Connected)
            {
                try
                {
                    lock (syncLock)
                    {
                        // The lock keeps BeginSend calls from different threads from being issued
                        // at the same time. Completion goes to OnSend with the socket as its state.
                        tcpAsyCl.BeginSend(write_data, 0, write_data.Length, SocketFlags.None,
                                         new AsyncCallback(OnSend), tcpAsyCl);
                    }
                }
                catch (SystemException e)
                {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                    ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                    eventArg.ExceptionMessage = e.Message.ToString() + e.StackTrace.ToString();
                    //Fire Exception
                    CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
                }
            }
            else
            {
                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                eventArg.ExceptionMessage = "Socket instanse is null or not connected.";
                //Fire Exception
                CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
            }
        }
        /// <summary>
        /// Ends the send on the socket that started it, and reports SocketSendError when the send
        /// failed; otherwise it does nothing.
        /// </summary>
        private void OnSend(IAsyncResult result)
        {
            try
            {
                ((Socket)result.AsyncState).EndSend(result);
            }
            catch (SystemException)
            {
                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                eventArg.ExceptionMessage = "Exception on Socket.Send";
                //Fire Exception
                CallException((byte)SOLNELIOCommon.ExceptionFunction.SocketSendError, eventArg);
            }
        }
        /// <summary>
        /// Receive callback. It joins oldBuffer with the new bytes, cuts out every complete frame,
        /// routes each one, saves the remainder and re-arms the receive. Example: 5 leftover bytes
        /// plus 40 new bytes make 45; if the first header gives a data size of 10, a 28-byte frame
        /// is cut and 17 bytes remain. That is below the 18-byte header, so those 17 bytes become
        /// the new oldBuffer.
        /// </summary>
        private void OnReceive(IAsyncResult result)
        {
            AsyncStateObject s1 = (AsyncStateObject)result.AsyncState;
            int length = 0;
            try
            {
                // A null state object or socket leaves length at 0, which is handled below as a
                // closed connection.
                if (s1 != null && s1.Socket != null)
                {
                    // EndReceive throws when the connection is reset or the socket has been
                    // closed. That case is reported as a Disconnect and the loop is not re-armed.
                    length = s1.Socket.EndReceive(result);
                }
            }
            catch (System.Exception e)
            {
                //Close Connection
                //because exception in reading occures when connection is disconnected ungracefully
                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                eventArg.ExceptionMessage = e.Message.ToString() + e.StackTrace.ToString();
                //Fire Exception
                CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
                return;
            }

            //Check if bytes are available to read
            if (length > 0)
            {
                //Copy old buffer 
                int newLength = oldBuffer.Length + length;
                // buf holds the leftover bytes first and then the bytes from this receive, so a
                // frame split across two receives becomes contiguous.
                byte[] buf = new byte[newLength];
                System.Array.Copy(oldBuffer, 0, buf, 0, oldBuffer.Length);
                System.Array.Copy(s1.ReceiveBuffer, 0, buf, oldBuffer.Length, length);

                #region         // *************(put in the queue)******************
                int curPossition = 0;
                int dataSize = 0;
                try
                {
                    // Header layout as read here: version in byte 0, service type in byte 1, data
                    // size in bytes 10 to 13, 18 bytes in all.
                    var headerLength = 18;
                    while (newLength >= headerLength)   //最低18バイト単位
                    {
                        byte[] tempByte = new byte[4];
                        Array.Copy(buf, curPossition + 10, tempByte, 0, 4);
                        // The four size bytes are read as a UInt32 and passed through
                        // ByteSwap.swap; the result is the length of the payload that follows the
                        // header.
                        long frameDataSize = ByteSwap.swap(BitConverter.ToUInt32(tempByte, 0));
                        // A size above int.MaxValue minus 18 would overflow headerLength +
                        // dataSize as an int, so framing is abandoned. Setting newLength to 0
                        // discards everything buffered, including any later frames in this chunk.
                        if (frameDataSize < 0 || frameDataSize > int.MaxValue - headerLength)
                        {
                            //Framing cannot be recovered, drop the buffered data
                            newLength = 0;

                            ExceptionDataEventArgs sizeEventArg = new ExceptionDataEventArgs();
                            sizeEventArg.ExceptionMessage = "Invalid data size " + frameDataSize.ToString();

                            //Fire Exception
                            CallException((byte)SOLNELIOCommon.ExceptionFunction.SocketException, sizeEventArg);
                            break;
                        }
                        dataSize = (int)frameDataSize;
                        // When the frame is not yet complete, the loop breaks and the bytes from
                        // curPossition on are kept for the next receive.
                        if (newLength >= headerLength + dataSize)
                        {
                            byte[] responsebuf = new byte[headerLength + dataSize];
                            System.Array.Copy(buf, curPossition, responsebuf, 0, headerLength + dataSize);
                            // The frame is consumed before its version is checked, so a frame with
                            // the wrong version is skipped and parsing moves on to the next one.
                            curPossition = curPossition + headerLength + dataSize;
                            newLength = newLength - (headerLength + dataSize);

                            if (responsebuf[0] == SOLNELIOCommon.SOLNELIO_VERSION)
                            {
                                // Publish indications and subscribe and watchdog timer indications
                                // go to the publish queue when one was supplied. All other frames,
                                // and these three when no queue exists, raise OnResponseData.
                                if ((this._publishSendQueue != null) && ((responsebuf[1] == (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_PUBLISH_IND) ||
                                    (responsebuf[1] == (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_SUBSCRIBE_TIMER_IND) ||
                                    (responsebuf[1] == (byte)enumSOLNELIOServiceType.SOLNELIO_STYPE_WATCHDOG_TIMER_IND)))
                                {
                                    PublishResponseClass resData = new PublishResponseClass(responsebuf);

                                    // Locking SyncRoot lets a consumer that locks the same object
                                    // dequeue without racing this callback.
                                    lock (((System.Collections.ICollection)_publishSendQueue).SyncRoot)
                                    {
                                        _publishSendQueue.Enqueue(resData);
                                    }
                                }
                                else
                                {
                                    ResponseDataEventArgs eventArg = new ResponseDataEventArgs();
                                    eventArg.Id = "Response Data";
                                    eventArg.Function = (byte)SOLNELIOCommon.ExceptionFunction.None;
                                    eventArg.Data = responsebuf;

                                    // Each event gets its own frame array, so a handler may keep
                                    // Data after it returns.
                                    if (OnResponseData != null)
                                        OnResponseData.Invoke(DateTime.Now, eventArg);
                                }
                            }
                            else
                            {
                                //Wrapper on exception
                                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                                // The frame has already been dropped; after this report the loop
                                // continues with the next frame.
                                eventArg.ExceptionMessage = "Delect first byte is not " + SOLNELIOCommon.SOLNELIO_VERSION.ToString();

                                //Fire Exception
                                CallException((byte)SOLNELIOCommon.ExceptionFunction.SocketException, eventArg);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The remainder is copied from curPossition. A remainder of zero resets
                    // oldBuffer to an empty array.
                    if (newLength != 0)
                    {
                        oldBuffer = new byte[newLength];
                        Array.Copy(buf, curPossition, oldBuffer, 0, newLength);
                    }
                    else
                    {
                        oldBuffer = new byte[0];
                    }
                }
                catch (System.Exception e)
                {
                    // If any step above throws, oldBuffer keeps its previous contents and the
                    // bytes from this receive are not saved.
                    ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                    eventArg.ExceptionMessage = e.Message.ToString() + e.StackTrace.ToString();

                    //Fire Exception
                    CallException((byte)SOLNELIOCommon.ExceptionFunction.SocketException, eventArg);
                }
                #endregion

                // The receive is re-armed even after a parsing error, so one bad chunk does not
                // stop reception.
                try
                {
                    //Listen for more Data
                    s1.Socket.BeginReceive(s1.ReceiveBuffer, 0, s1.ReceiveBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), s1);
                }
                catch (System.Exception e)
                {
                    //Wrapper on exception
                    ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                    eventArg.ExceptionMessage = e.Message.ToString() + e.StackTrace.ToString();

                    //Fire Exception
                    CallException((byte)SOLNELIOCommon.ExceptionFunction.SocketException, eventArg);
                }
            }
            //If no byte received, the connection is closed
            else
            {
                // Zero bytes from EndReceive means the peer closed its side. This branch is also
                // reached when the state object was null. Either way the loop is not re-armed.
                ExceptionDataEventArgs eventArg = new ExceptionDataEventArgs();
                eventArg.ExceptionMessage = "EndReceive length equal Zero";

                //Fire Exception
                CallException((byte)SOLNELIOCommon.ExceptionFunction.Disconnect, eventArg);
            }
        }

        /// <summary>
        /// Produces lowercase hex with two characters per byte: {0x0A, 0xFF} gives "0aff". An empty
        /// array gives an empty string, and null throws on Length.
        /// </summary>
        public string ByteArrayToHexString(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // Convert.ToString(b, 16) drops leading zeros, so this pad keeps every byte two
                // characters wide: 0x0A gives "0a" rather than "a".
                if (b < 16) hex.Append('0');
                hex.Append(Convert.ToString(b, 16));
            }

            return hex.ToString();
        }
        #endregion

        #region
        /// <summary>
        /// Called when the response data is received from server
        /// </summary>
        public delegate void ResponseData(object sender, ResponseDataEventArgs e);
        /// <summary>
        /// Called when exception occurs internally in SOLNELIO
        /// </summary>
        public delegate void ExceptionData(object sender, ExceptionDataEventArgs e);
        #endregion

    }
}
