/*
 * Three-level status with an Int64 base: OK is 0, Warning 1 and Alert 2.
 */
using System;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet.DataObjects;

/// <summary>
/// Enum Status
/// </summary>
public enum Status : Int64 {
	OK = 0,
	Warning,
	Alert,
}
