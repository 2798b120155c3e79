/*
 * One calibration point pairing a reference value with its deviation.
 */
namespace QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

public record MultiPointCalibrationTableEntry(float Reference, float Deviation) { }
