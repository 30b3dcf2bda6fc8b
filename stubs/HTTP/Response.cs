// Stand-in for the HTTP client library: HTTP.Response, the status and body of a reply.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		private readonly byte[] _bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			_bytes = bytes ?? new byte[0];
		}

		public string Text { get { return Encoding.UTF8.GetString(_bytes); } }
	}
}
