// Stand-in for the HTTP client library: HTTP.Response, the status and body of a reply.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			this.bytes = bytes ?? new byte[0];
		}

		public string Text { get { return Encoding.UTF8.GetString(bytes); } }
	}
}
