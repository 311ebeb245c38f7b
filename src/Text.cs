using System.Text;

namespace RENVOTIX
{
    /// <summary>
    /// The string buffer that change records are built in.
    /// </summary>
    public class Text
    {
        private readonly StringBuilder m_oBuilder;

        public Text()
        {
            m_oBuilder = new StringBuilder();
        }

        public Text(int nCapacity)
        {
            m_oBuilder = new StringBuilder(nCapacity);
        }

        public void Append(string sz)
        {
            m_oBuilder.Append(sz);
        }

        public override string ToString()
        {
            return m_oBuilder.ToString();
        }

        public static implicit operator string(Text oText)
        {
            return oText.ToString();
        }
    }
}
