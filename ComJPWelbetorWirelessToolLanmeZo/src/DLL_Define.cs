using System;
using System.IO.Pipes;
using System.Net.Sockets;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    public enum EnumProcessingMode
    {
        Non,
        ModeA,
        ModeB,
        ModeC,
        ModeD,
        OPCServer
    }

    [Serializable]
    public enum enumSOLNELIOServiceType : byte
    {
        /// <summary>
        /// Session service request. Corresponding with SOLNELIO_STYPE_SESSION_REQ
        /// </summary>
        SOLNELIO_STYPE_SESSION_REQ = 0x01,
        SOLNELIO_STYPE_SESSION_CON = 0x81,
        /// <summary>
        /// Lease service request. Corresponding with SOLNELIO_STYPE_LEASE_REQ
        /// </summary>
        SOLNELIO_STYPE_LEASE_REQ = 0x02,
        SOLNELIO_STYPE_LEASE_CON = 0x82,
        /// <summary>
        /// Device lease request. Corresponding with SOLNELIO_STYPE_DEVICE_LIST_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_DEVICE_LIST_REPORT_REQ = 0x03,
        SOLNELIO_STYPE_DEVICE_LIST_REPORT_CON = 0x83,
        /// <summary>
        /// topology report request.Corresponding with SOLNELIO_STYPE_TOPOLOGY_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_TOPOLOGY_REPORT_REQ = 0x04,
        SOLNELIO_STYPE_TOPOLOGY_REPORT_CON = 0x84,
        /// <summary>
        /// Schedul report request .Corresponding with SOLNELIO_STYPE_SCHEDULE_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_SCHEDULE_REPORT_REQ = 0x05,
        SOLNELIO_STYPE_SCHEDULE_REPORT_CON = 0x85,
        /// <summary>
        /// Device health report request. Corresponding with SOLNELIO_STYPE_DEVICE_HEALTH_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_DEVICE_HEALTH_REPORT_REQ = 0x06,
        SOLNELIO_STYPE_DEVICE_HEALTH_REPORT_CON = 0x86,
        /// <summary>
        /// Neighbor health report request. Corresponding with SOLNELIO_STYPE_NEIGHBOR_HEALTH_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_NEIGHBOR_HEALTH_REPORT_REQ = 0x07,
        SOLNELIO_STYPE_NEIGHBOR_HEALTH_REPORT_CON = 0x87,
        /// <summary>
        /// Network health report request. Corresponding with SOLNELIO_STYPE_NETWORK_HEALTH_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_NETWORK_HEALTH_REPORT_REQ = 0x08,
        SOLNELIO_STYPE_NETWORK_HEALTH_REPORT_CON = 0x88,
        /// <summary>
        /// Time request. Corresponding with SOLNELIO_STYPE_TIME_REQ
        /// </summary>
        SOLNELIO_STYPE_TIME_REQ = 0x09,
        SOLNELIO_STYPE_TIME_CON = 0x89,
        /// <summary>
        /// Client-server request. Corresponding with SOLNELIO_STYPE_CLIENT_SERVER_REQ
        /// </summary>
        SOLNELIO_STYPE_CLIENT_SERVER_REQ = 0x0A,
        SOLNELIO_STYPE_CLIENT_SERVER_IND = 0x4A,
        SOLNELIO_STYPE_CLIENT_SERVER_RES = 0xCA,
        SOLNELIO_STYPE_CLIENT_SERVER_CON = 0x8A,
        /// <summary>
        /// Publish request. Corresponding with SOLNELIO_STYPE_PUBLISH_REQ
        /// </summary>
        SOLNELIO_STYPE_PUBLISH_REQ = 0x0B,
        SOLNELIO_STYPE_PUBLISH_IND = 0x4B,
        SOLNELIO_STYPE_PUBLISH_CON = 0x8B,
        /// <summary>
        /// Subscribe request. Corresponding with SOLNELIO_STYPE_SUBSCRIBE_REQ
        /// </summary>
        SOLNELIO_STYPE_SUBSCRIBE_REQ = 0x0C,
        SOLNELIO_STYPE_SUBSCRIBE_CON = 0x8C,
        /// <summary>
        /// Publisu timer notice. Corresponding with SOLNELIO_STYPE_PUBLISH_TIMER_IND.[Defined but not be used.]
        /// </summary>
        SOLNELIO_STYPE_PUBLISH_TIMER_IND = 0x4D,
        /// <summary>
        /// Subscribe timer notice. Corresponding with SOLNELIO_STYPE_SUBSCRIBE_TIMER_IND.[Defined but not be used.]
        /// </summary>
        SOLNELIO_STYPE_SUBSCRIBE_TIMER_IND = 0x4E,
        /// <summary>
        /// Watch dog timer notice. Corresponding with SOLNELIO_STYPE_WATCHDOG_TIMER_IND
        /// </summary>
        SOLNELIO_STYPE_WATCHDOG_TIMER_IND = 0x4F,
        /// <summary>
        /// Join notice. Corresponding with SOLNELIO_STYPE_JOIN.[Defined but not be used.]
        /// </summary>
        SOLNELIO_STYPE_JOIN = 0x50,
        /// <summary>
        /// Leave notice. Corresponding with SOLNELIO_STYPE_LEAVE.[Defined but not be used.]
        /// </summary>
        SOLNELIO_STYPE_LEAVE = 0x51,
        /// <summary>
        /// Bulk open request. Corresponding with SOLNELIO_STYPE_BULK_OPEN_REQ
        /// </summary>
        SOLNELIO_STYPE_BULK_OPEN_REQ = 0x10,
        SOLNELIO_STYPE_BULK_OPEN_CON = 0x90,
        /// <summary>
        /// Bulk transfer request. Corresponding with SOLNELIO_STYPE_BULK_TRANSFER_REQ
        /// </summary>
        SOLNELIO_STYPE_BULK_TRANSFER_REQ = 0x11,
        SOLNELIO_STYPE_BULK_TRANSFER_CON = 0x91,
        /// <summary>
        /// Bulk close request. Corresponding with SOLNELIO_STYPE_BULK_CLOSE_REQ
        /// </summary>
        SOLNELIO_STYPE_BULK_CLOSE_REQ = 0x12,
        SOLNELIO_STYPE_BULK_CLOSE_CON = 0x92,
        /// <summary>
        /// Alart request. Corresponding with SOLNELIO_STYPE_ALERT_SUBSCRIPTION_REQ
        /// </summary>
        SOLNELIO_STYPE_ALERT_SUBSCRIPTION_REQ = 0x13,
        SOLNELIO_STYPE_ALERT_SUBSCRIPTION_CON = 0x93,
        /// <summary>
        /// Alert notification. Corresponding with SOLNELIO_STYPE_ALERT_NOTIFICATION_IND
        /// </summary>
        SOLNELIO_STYPE_ALERT_NOTIFICATION_IND = 0x54,
        /// <summary>
        /// Read gateway information request. Corresponding with SOLNELIO_STYPE_READ_GATEWAY_CONFIG_REQ
        /// </summary>
        SOLNELIO_STYPE_READ_GATEWAY_CONFIG_REQ = 0x15,
        SOLNELIO_STYPE_READ_GATEWAY_CONFIG_CON = 0x95,
        /// <summary>
        /// Write gateway information request. Corresponding with SOLNELIO_STYPE_WRITE_GATEWAY_CONFIG_REQ
        /// </summary>
        SOLNELIO_STYPE_WRITE_GATEWAY_CONFIG_REQ = 0x16,
        SOLNELIO_STYPE_WRITE_GATEWAY_CONFIG_CON = 0x96,
        /// <summary>
        /// Read wireless device information request. Corresponding with SOLNELIO_STYPE_READ_DEVICE_CONFIG_REQ
        /// </summary>
        SOLNELIO_STYPE_READ_DEVICE_CONFIG_REQ = 0x17,
        SOLNELIO_STYPE_READ_DEVICE_CONFIG_CON = 0x97,
        /// <summary>
        /// Write wireless device information request. Corresponding with SOLNELIO_STYPE_WRITE_DEVICE_CONFIG_REQ
        /// </summary>
        SOLNELIO_STYPE_WRITE_DEVICE_CONFIG_REQ = 0x18,
        SOLNELIO_STYPE_WRITE_DEVICE_CONFIG_CON = 0x98,
        /// <summary>
        /// Network resource report request. Corresponding with SOLNELIO_STYPE_NETWORK_RESOURCE_REPORT_REQ
        /// </summary>
        SOLNELIO_STYPE_NETWORK_RESOURCE_REPORT_REQ = 0x21,
        SOLNELIO_STYPE_NETWORK_RESOURCE_REPORT_CON = 0xA1,
        /// <summary>
        /// System diagnostics request service. Corresponding with SOLNELIO_STYPE_SYSTEMDIAGNOSTICS_REQ
        /// </summary>
        SOLNELIO_STYPE_SYSTEMDIAGNOSTICS_REQ = 0x7E,
        SOLNELIO_STYPE_SYSTEMDIAGNOSTICS_CON = 0xFE
    }
    
    [Serializable]
    public enum SOLNELIOStatus : byte
    {

        /// <summary>
        /// service succeeded.
        /// </summary>
        YGS_SUCCESS                                     =   0x00,
        /// <summary>
        /// service succeeded with reduced data count.
        /// </summary>
        YGS_SUCCESS_REDUCED                             =   0x01,
        YGS_SUCESSS_STALE                               =   0x02,
        YGS_TAG_NOT_FOUND                               =   0x05,
        YGS_LIMIT_EXCEEDED                              =   0x06,
        /// <summary>
        /// Invalid type number.
        /// </summary>
        YGS_INVALID_TYPE                                =   0x07,
        YGS_INVALID_TYPE_INFO                           =   0x08,
        YGS_INVALID_SESSION                             =   0x09,
        YGS_INVALID_MODE                                =   0x0A,
        YGS_INVALID_CATEGORY                            =   0x0B,
        YGS_INVALID_ALERT                               =   0x0C,
        YGS_NOT_ALLOWED                                 =   0x0D,
        YGS_NOT_ACCESSIBLE                              =   0x0E,
        YGS_CACHE_MISS                                  =   0x0F,
        YGS_COMM_FAILED                                 =   0x10,
        YGS_INVALID_LEASE                               =   0x11,
        YGS_ABORTED                                     =   0x12,
        YGS_INACTIVE                                    =   0xC8,
        YGS_FAILURE                                     =   0xFA
    }
}
