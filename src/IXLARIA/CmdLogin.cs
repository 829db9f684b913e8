namespace IXLARIA
{
    /// <summary>
    /// The classroom login. CLASSIMSINAME is the name of the classroom the student chose.
    /// </summary>
    public class CmdLogin
    {
        public static string CLASSIMSINAME = "";
        private readonly int loginType;

        public CmdLogin(int loginType)
        {
            this.loginType = loginType;
        }
    }
}
