/*
 * Parses a topology report confirmation from a byte buffer into an object tree: a status byte,
 * device and backbone counts, per-device neighbour and graph lists, then a 32-bit CRC.
 * YGTopologyReportConfirm.SetBytes walks the buffer with one cursor and builds topologyDevice,
 * topologyDeivceNeighbour, topologyDeviceGraph and topologyDeivceBackBone objects as it goes. Each
 * count read from the buffer sizes the array that the following loop fills, so the fields must be
 * read strictly in buffer order.
 */
using System;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Security.Principal;

namespace Com.JP.Welbetor.Wireless.Tool.LanmeZo
{
    public class YGTopologyReportConfirm
    {
        public YGTopologyReportConfirm()
        {
            // SetBytes never fills Header; the buffer it parses starts at Status.
            Header = new SOLNELIOCommonHeader();
        }

        public SOLNELIOCommonHeader Header { get; set; }
        public byte Status { get; set; }
        public UInt16 numberOfDevices { get; set; }
        public UInt16 numberOfBackbones { get; set; }
        public topologyDevice[] deviceList { get; set; }
        public topologyDeivceBackBone[] backboneList { get; set; }

        public UInt32 DataCRC { get; set; }


        /// <summary>
        /// Every multi-byte field passes through ByteSwap.swap after BitConverter reads it. Worked
        /// size: one device with one neighbour and one graph of two members, and no backbones,
        /// gives 5 bytes of counts, 20 for the device, 17 for the neighbour and 36 for the graph,
        /// so the CRC sits at offsets 78 to 81 and the buffer needs 82 bytes. A shorter buffer
        /// makes Array.Copy or the indexer throw partway through, leaving some properties already
        /// overwritten.
        /// </summary>
        public void SetBytes(Byte[] srcBytes)
        {
            int cursor = 0;
            Status = srcBytes[0];
            cursor++;
            Byte[] temp = new Byte[2];
            Array.Copy(srcBytes, cursor, temp, 0, 2);
            numberOfDevices = ByteSwap.swap(BitConverter.ToUInt16(temp, 0));
            cursor += 2;
            Byte[] temp2 = new Byte[2];
            Array.Copy(srcBytes, cursor, temp2, 0, 2);
            numberOfBackbones = ByteSwap.swap(BitConverter.ToUInt16(temp2, 0));
            cursor += 2;
            // A count of zero yields an empty array, so the matching loop is skipped.
            deviceList = new topologyDevice[numberOfDevices];
            backboneList = new topologyDeivceBackBone[numberOfBackbones];
            for(int i = 0; i < numberOfDevices;i++)
            {
                deviceList[i] = new topologyDevice();
                // Addresses are copied as 16 raw bytes with no swap.
                Array.Copy(srcBytes, cursor, deviceList[i].Address.Bytes, 0, 16);
                cursor += 16;
                Byte[] temp3 = new Byte[2];
                Array.Copy(srcBytes, cursor, temp3, 0, 2);
                deviceList[i].numberOfNeighbours = ByteSwap.swap(BitConverter.ToUInt16(temp3, 0));
                cursor += 2;
                Byte[] temp4 = new Byte[2];
                Array.Copy(srcBytes, cursor, temp4, 0, 2);
                deviceList[i].numberOfGraphs = ByteSwap.swap(BitConverter.ToUInt16(temp4, 0));
                cursor += 2;
                deviceList[i].neighborList = new topologyDeivceNeighbour[deviceList[i].numberOfNeighbours];
                deviceList[i].graphList = new topologyDeviceGraph[deviceList[i].numberOfGraphs];
                // All neighbours of a device come before all of its graphs, and the next device
                // follows only after the last graph member.
                for (int j = 0; j < deviceList[i].numberOfNeighbours; j++)
                {
                    deviceList[i].neighborList[j] = new topologyDeivceNeighbour();
                    Array.Copy(srcBytes, cursor, deviceList[i].neighborList[j].networkAddress.Bytes, 0, 16);
                    cursor += 16;
                    deviceList[i].neighborList[j].clockSource = srcBytes[cursor];
                    cursor++;
                }
                for (int k = 0; k < deviceList[i].numberOfGraphs; k++)
                {
                    deviceList[i].graphList[k] = new topologyDeviceGraph();
                    Byte[] temp1 = new Byte[2];
                    Array.Copy(srcBytes, cursor, temp1, 0, 2);
                    deviceList[i].graphList[k].graphIdentifire = ByteSwap.swap(BitConverter.ToUInt16(temp1, 0));
                    cursor += 2;
                    Byte[] tempMembers = new Byte[2];
                    Array.Copy(srcBytes, cursor, tempMembers, 0, 2);
                    deviceList[i].graphList[k].numberOfMenbers = ByteSwap.swap(BitConverter.ToUInt16(tempMembers, 0));
                    cursor += 2;
                    deviceList[i].graphList[k].networkAddress = new in6_Addr[deviceList[i].graphList[k].numberOfMenbers];
                    for (int j = 0; j < deviceList[i].graphList[k].numberOfMenbers; j++)
                    {
                        deviceList[i].graphList[k].networkAddress[j] = new in6_Addr();
                        Array.Copy(srcBytes, cursor, deviceList[i].graphList[k].networkAddress[j].Bytes, 0, 16);
                        cursor += 16;
                    }
                }
            }
            // Backbone records follow the whole device section, each an address and a 16-bit
            // subnet ID.
            for(int i = 0; i < numberOfBackbones; i++)
            {
                backboneList[i] = new topologyDeivceBackBone();
                Array.Copy(srcBytes, cursor, backboneList[i].networkAddress.Bytes, 0, 16);
                cursor += 16;
                Byte[] tempSubnet = new Byte[2];
                Array.Copy(srcBytes, cursor, tempSubnet, 0, 2);
                backboneList[i].subnetID = ByteSwap.swap(BitConverter.ToUInt16(tempSubnet, 0));
                cursor += 2;
            }
            // The CRC is read from the last four bytes consumed and is stored, not checked.
            Byte[] temp5 = new Byte[4];
            Array.Copy(srcBytes, cursor, temp5, 0, 4);
            DataCRC = ByteSwap.swap(BitConverter.ToUInt32(temp5, 0));
        }

    }
    public class topologyDeviceGraph
    {
        public topologyDeviceGraph()
        {
        }
        public topologyDeviceGraph(int numberOfMenbers)
        {
            networkAddress = new in6_Addr[numberOfMenbers];
        }
        public UInt16 graphIdentifire { get; set; }
        public UInt16 numberOfMenbers { get; set; }
        public in6_Addr[] networkAddress { get; set; }
        /// <summary>
        /// Gives the encoded byte count: 4 for the identifier and member count, plus one address
        /// size per member, using the first address as the size for all.
        /// </summary>
        public int GetSize()
        {
            // numberOfMenbers is unsigned, so this only catches zero, where networkAddress may be
            // empty or null.
            if (numberOfMenbers <= 0)
            {
                return 4;
            }
            return 4 + networkAddress[0].GetSize() * numberOfMenbers;
        }
    }

    public class topologyDeivceNeighbour
    {
        public topologyDeivceNeighbour()
        {
            networkAddress = new in6_Addr();
        }
        public in6_Addr networkAddress { get; set; }
        public Byte clockSource { get; set; }
        /// <summary>
        /// Matches the parsed record: one address followed by the one-byte clock source.
        /// </summary>
        public int GetSize()
        {
            return networkAddress.GetSize() + 1;
        }
    }

    public class topologyDevice
    {
        /// <summary>
        /// Both lists stay null until SetBytes allocates them from the counts.
        /// </summary>
        public topologyDeivceNeighbour[] neighborList;
        public topologyDeviceGraph[] graphList;
        public topologyDevice()
        {
            // SetBytes copies straight into Address.Bytes, so the address object must already
            // exist.
            Address = new in6_Addr();
        }
        public in6_Addr Address { get; set; }
        public UInt16 numberOfNeighbours { get; set; }
        public UInt16 numberOfGraphs { get; set; }
    }

    public class topologyDeivceBackBone
    {
        public topologyDeivceBackBone()
        {
            networkAddress = new in6_Addr();
        }
        public in6_Addr networkAddress { get; set; }
        public UInt16 subnetID { get; set; }
        /// <summary>
        /// Matches the parsed record: one address followed by the two-byte subnet ID.
        /// </summary>
        public int GetSize()
        {
            return networkAddress.GetSize() + 2;
        }
    }
}
