using System;

namespace ACME.Interface
{
    /// <summary>
    /// Raw endpoint data found during a scan; it is cloneable so a copy can outlive the scan.
    /// </summary>
    public interface IConnectPointAttribute: ICloneable
    {
        /// <summary>
        /// 供人看的端点数据，不唯一
        /// </summary>
        string ProductName { get; set; }
        /// <summary>
        /// 机器编号，不唯一
        /// </summary>
        string MachineNumber { get; set; }
        ushort InputReportByteLength { get; set; }
        ushort OutputReportByteLength { get; set; }
        /// <summary>
        /// Both IsEqual overloads compare on the device ID, which must be unique; ProductName and
        /// MachineNumber are not unique.
        /// </summary>
        bool IsEqual(IConnectPointAttribute other);//for DeviceID ,this property must be unique
        bool IsEqual(string id);//for DeviceID ,this property must be unique
    }
}
