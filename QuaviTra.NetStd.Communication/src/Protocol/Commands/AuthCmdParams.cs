using System.Text;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 0x2E (authentication). Step 0 reads a challenge, step 1 sends the password
    /// (check) or the new password (write), each byte masked with the challenge.
    /// </summary>
    public class AuthCmdParams : EECmdParamBase<AuthCmdResult>
    {
        private readonly byte[] _password;
        private readonly byte[] _newPassword;
        private readonly byte _authLevel;

        /// <summary>
        /// Authenticates with the password of the given level.
        /// </summary>
        /// <param name="authPwd">Password</param>
        /// <param name="authLevel">User level</param>
        public AuthCmdParams(string authPwd, byte authLevel)
            : base(0x2E, new byte[] { 0x00 })
        {
            _password = Encoding.ASCII.GetBytes(authPwd ?? string.Empty);
            _authLevel = authLevel;
        }

        /// <summary>
        /// Authenticates with the old password and then writes the new one.
        /// </summary>
        /// <param name="authPwdOld">Current password</param>
        /// <param name="authPwdNew">New password</param>
        /// <param name="authLevel">User level</param>
        public AuthCmdParams(string authPwdOld, string authPwdNew, byte authLevel)
            : this(authPwdOld, authLevel)
        {
            _newPassword = Encoding.ASCII.GetBytes(authPwdNew ?? string.Empty);
        }

        /// <summary>
        /// True when a new password is written after the authentication.
        /// </summary>
        public bool ChangePassword => _newPassword != null;

        /// <summary>
        /// Prepares the request of a challenge.
        /// </summary>
        public void PrepareStep0()
        {
            CmdData = new byte[] { 0x00 };
        }

        /// <summary>
        /// Prepares the password check (or the password write) masked with the challenge:
        /// byte i is XORed with byte (i mod 4) of the challenge, least significant byte first.
        /// </summary>
        /// <param name="challenge">Challenge of the previous reply</param>
        /// <param name="newPassword">True to write the new password</param>
        public void PrepareStep1(uint challenge, bool newPassword)
        {
            byte[] pw = newPassword ? _newPassword : _password;
            CmdData = new byte[2 + pw.Length];
            CmdData[0] = (byte)(newPassword ? 0x02 : 0x01);
            CmdData[1] = _authLevel;
            for (int i = 0; i < pw.Length; i++)
            {
                CmdData[2 + i] = (byte)(pw[i] ^ (byte)(challenge >> ((i * 8) % 32)));
            }
        }
    }
}
