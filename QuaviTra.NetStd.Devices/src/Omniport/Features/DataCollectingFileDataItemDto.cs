/*
 * Holds one table row: a sensor's readings at one location and time, with one text cell per
 * measurand column.
 */
using System;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

public class DataCollectingFileDataItemDto
{
    internal DataCollectingFileDataItemDto()
    {
    }

    public DateTime Timestamp
    {
        get;
        init;
    }

    public string Location
    {
        get;
        init;
    }

    public string Sensor
    {
        get;
        init;
    }

    public DataCollectingMeasurandDto[] Measurands
    {
        get;
        set;
    }
}
