/*
 * Holds one emulated command and produces the reply an emulator sends for it. An instance either
 * pairs a set command with a get command, so that a get answers from what the set last stored, or
 * holds fixed-response commands that answer with a given NAK error or ACK payload. HasCommand
 * tells whether a request code and payload belong to this instance. GetResponsePayload builds the
 * reply, trying fixed responses first, then the set command, then the get command; anything
 * unmatched gets EmulationResponse.Default, which reports the command as unsupported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    class EmulationCommand
    {
        private readonly IEmulationSetCommand _setCommand;
        private readonly IEmulationGetCommand _getCommand;
        /// <summary>
        /// Initialised empty so that the set/get constructors leave no fixed responses and
        /// IsFixResponse finds nothing.
        /// </summary>
        private readonly HashSet<IEmulationCommand> _fixResponseCommands = new HashSet<IEmulationCommand>();
        private readonly EE31NAKError? _nakResponse;
        private readonly byte[] _ackResponse;

        private EmulationCommand(IEmulationSetCommand setCmd, IEmulationGetCommand getCmd)
        {
            _setCommand = setCmd;
            _getCommand = getCmd;
        }

        private EmulationCommand(IEnumerable<IEmulationCommand> cmds, EE31NAKError nakResponse)
        {
            _fixResponseCommands = new HashSet<IEmulationCommand>(cmds ?? throw new ArgumentNullException(nameof(cmds)));
            _nakResponse = nakResponse;
        }

        private EmulationCommand(IEmulationCommand cmd, EE31NAKError nakResponse)
        {
            _fixResponseCommands.Add(cmd ?? throw new ArgumentNullException(nameof(cmd)));
            _nakResponse = nakResponse;
        }

        private EmulationCommand(IEmulationCommand cmd, byte[] ackResponse)
        {
            _fixResponseCommands.Add(cmd ?? throw new ArgumentNullException(nameof(cmd)));
            _ackResponse = ackResponse;
        }

        public bool HasCommand(byte cmd, byte[] cmdPayload)
            => IsCommand(_setCommand, cmd, cmdPayload) || IsCommand(_getCommand, cmd, cmdPayload) || IsFixResponse(cmd, cmdPayload);

        public static EmulationCommand Create(IEmulationCommand cmd, EE31NAKError error) => new EmulationCommand(cmd, error);
        /// <summary>
        /// Each byte becomes a GenericEmulationCommand; since those compare equal by code, repeated
        /// codes collapse into one entry of the set.
        /// </summary>
        public static EmulationCommand Create(byte[] cmds, EE31NAKError error) => new EmulationCommand(cmds.Select(x => new GenericEmulationCommand(x)), error);
        public static EmulationCommand Create(IEmulationCommand cmd, byte[] response) => new EmulationCommand(cmd, response);

        public static EmulationCommand Create(IEmulationSetCommand setCmd, IEmulationGetCommand getCmd)
            => new EmulationCommand(setCmd, getCmd);

        /// <summary>
        /// With a null set command, IsCommand never matches on the set side, so only the get
        /// command can answer.
        /// </summary>
        public static EmulationCommand Create(IEmulationGetCommand cmd)
            => new EmulationCommand(null, cmd);

        public EmulationResponse GetResponsePayload(byte cmd, byte[] cmdPayload)
        {
            if (IsFixResponse(cmd, cmdPayload))
            {
                // A NAK error takes precedence over an ACK payload; an instance built with neither
                // falls through to the default unsupported reply.
                if (_nakResponse.HasValue)
                {
                    return EmulationResponse.Error(_nakResponse.Value);
                }

                if (_ackResponse != null)
                {
                    return EmulationResponse.Ok(_ackResponse);
                }

                return EmulationResponse.Default;
            }

            if (IsCommand(_setCommand, cmd, cmdPayload))
            {
                // The set command stores the payload and its result code becomes the reply, so
                // success is EE31NAKError.None with an empty payload.
                return EmulationResponse.Error(_setCommand.SetEmulationCmdPayload(cmdPayload));
            }

            if (IsCommand(_getCommand, cmd, cmdPayload))
            {
                // The set command is passed along so the get reply can be built from the data the
                // last set stored.
                return _getCommand.GetEmulationResponsePayload(cmdPayload, _setCommand);
            }

            return EmulationResponse.Default;
        }

        private static bool IsCommand(IEmulationCommand cmd, byte cmdCode, byte[] cmdPayload)
        {
            // A null command yields null, which never equals a byte, so absent set, get or fixed
            // commands never match.
            if (cmd?.Cmd == cmdCode)
            {
                if (cmd is IEmulationSetCommand && (cmd as IEmulationCommandMatch)?.IsMatching(cmdPayload) == true)
                {
                    return true;
                }
                if (cmd is IEmulationGetCommand && (cmd as IEmulationCommandMatch)?.IsMatching(cmdPayload) == true)
                {
                    return true;
                }
                // Commands without payload matching match on code alone; a matcher that failed
                // above, or one that is neither a set nor a get command, does not match.
                return cmd is not IEmulationCommandMatch;
            }
            return false;
        }

        /// <summary>
        /// Looks up the fixed-response command with this code and applies the same code and payload
        /// matching as for set and get commands.
        /// </summary>
        private bool IsFixResponse(byte cmd, byte[] cmdPayload) => IsCommand(_fixResponseCommands?.SingleOrDefault(x => x.Cmd == cmd), cmd, cmdPayload);
    }

    class EmulationResponse
    {
        private EmulationResponse()
        {
        }

        public EE31NAKError ErrorCode { get; set; }
        public byte[] Payload { get; set; }

        public static EmulationResponse Default => new EmulationResponse { ErrorCode = EE31NAKError.Command_Unsupported, Payload = [] };

        public static EmulationResponse Error(EE31NAKError error) => new EmulationResponse { ErrorCode = error, Payload = [] };

        public static EmulationResponse Ok(byte[] payload) => new EmulationResponse { ErrorCode = EE31NAKError.None, Payload = payload };
    }

    class GenericEmulationCommand : IEmulationCommand
    {
        public GenericEmulationCommand(byte cmd)
        {
            Cmd = cmd;
        }

        public byte Cmd { get; }

        public override bool Equals(object obj)
        {
            return obj is GenericEmulationCommand command &&
                   Cmd == command.Cmd;
        }

        public override int GetHashCode()
        {
            return 22185027 + Cmd.GetHashCode();
        }
    }
}
