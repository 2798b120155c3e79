/*
 * Implements IModbusProtocol over an NModbus serial master for one slave address, offering
 * holding-register reads and single or multiple register writes. Each call runs on a thread-pool
 * thread via Task.Run and holds _communicationLock for the whole exchange, retries included, so
 * requests from different threads run one at a time. When the master or its Transport is null,
 * reads return an empty array and writes do nothing. Retries follow Transport.Retries, and Dispose
 * releases the transport and the master.
 */
using Modbus.Device;
using Modbus.IO;

using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Modbus;

/// <summary>
/// Reusable Modbus protocol for any Modbus communication
/// </summary>
public class ModbusProtocol : IModbusProtocol, IDisposable
{
    private readonly IModbusSerialMaster _modbusMaster;

    /// <summary>
    /// Unit address sent with every read and write request; fixed at construction.
    /// </summary>
    private byte _slaveAddress;

    /// <summary>
    /// Set once Dispose(bool) has run, so repeated Dispose calls do nothing.
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// This is an extra lock object because multithreading may lead to exceptions on reading and writing.
    /// The underlaying serial ports will just kill all operations when reading or writing is used at the same time.
    /// </summary>
    private readonly object _communicationLock = new object();

    public ModbusProtocol(IModbusSerialMaster transmissionLayer, byte slaveAddress)
    {
        _modbusMaster = transmissionLayer;
        _slaveAddress = slaveAddress;
    }

    public async Task<ushort[]> ReadAsync(ushort registerAddress, ushort numberOfPoints)
    {
        return await Task.Run(() =>
        {
            lock (_communicationLock)
            {
                //workaround: disposed objects are not reported and just silently be dead
                if (_modbusMaster == null || _modbusMaster.Transport == null)
                {
                    return Array.Empty<ushort>();
                }

                //workaround: https://github.com/NModbus4/NModbus4/issues/35#issuecomment-728409289
                var result = Array.Empty<ushort>();
                var retries = 0;
                // With Retries == -1 the || short-circuits, retries is never incremented and the
                // loop tries until a request succeeds. Otherwise the post-increment allows exactly
                // Retries attempts: with Retries 3, attempts run at retries 1, 2 and 3, and the
                // third failure rethrows. With Retries 0 the body never runs and the empty array
                // is returned.
                while (_modbusMaster?.Transport?.Retries == -1 ||
                    _modbusMaster?.Transport?.Retries > retries++)
                {
                    try
                    {
                        result = _modbusMaster?.ReadHoldingRegisters(_slaveAddress, registerAddress, numberOfPoints);
                        break;
                    }
                    catch (Exception)
                    {
                        // Only the last permitted attempt lets the exception escape; earlier
                        // failures are swallowed and the loop tries again, and with Retries -1
                        // nothing is ever rethrown.
                        if (retries >= _modbusMaster?.Transport?.Retries &&
                            _modbusMaster?.Transport?.Retries != -1)
                        {
                            throw;
                        }
                    }
                }

                return result;
            }
        });
    }

    public async Task WriteAsync(ushort registerAddress, ushort data)
    {
        await Task.Run(() =>
        {
            lock (_communicationLock)
            {
                //workaround: disposed objects are not reported and just silently be dead
                if (_modbusMaster == null || _modbusMaster.Transport == null)
                {
                    // Returning Task.CompletedTask makes the lambda a Func<Task>, which Task.Run
                    // unwraps, so awaiting the outer task waits for the locked block to finish.
                    return Task.CompletedTask;
                }

                //workaround: https://github.com/NModbus4/NModbus4/issues/35#issuecomment-728409289
                var retries = 0;
                while (_modbusMaster?.Transport?.Retries == -1 ||
                    _modbusMaster?.Transport?.Retries > retries++)
                {
                    try
                    {
                        _modbusMaster?.WriteSingleRegister(_slaveAddress, registerAddress, data);
                        break;
                    }
                    catch (Exception)
                    {
                        if (retries >= _modbusMaster?.Transport?.Retries &&
                            _modbusMaster?.Transport?.Retries != -1)
                        {
                            throw;
                        }
                    }
                }

                return Task.CompletedTask;
            }
        });
    }

    public async Task WriteAsync(ushort registerAddress, ushort[] data)
    {
        await Task.Run(() =>
        {
            lock (_communicationLock)
            {
                //workaround: disposed objects are not reported and just silently be dead
                if (_modbusMaster == null || _modbusMaster.Transport == null)
                {
                    return Task.CompletedTask;
                }

                //workaround: https://github.com/NModbus4/NModbus4/issues/35#issuecomment-728409289
                var retries = 0;
                // Writes the whole array in one request starting at registerAddress, with the same
                // retry rule as ReadAsync.
                while (_modbusMaster?.Transport?.Retries == -1 ||
                    _modbusMaster?.Transport?.Retries > retries++)
                {
                    try
                    {
                        _modbusMaster?.WriteMultipleRegisters(_slaveAddress, registerAddress, data);
                        break;
                    }
                    catch (Exception)
                    {
                        if (retries >= _modbusMaster?.Transport?.Retries &&
                            _modbusMaster?.Transport?.Retries != -1)
                        {
                            throw;
                        }
                    }
                }

                return Task.CompletedTask;
            }
        });
    }

    #region IDisposable

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // The transport is disposed before the master; the null-conditional calls skip
                // either one when it is null.
                _modbusMaster?.Transport?.Dispose();
                _modbusMaster?.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
