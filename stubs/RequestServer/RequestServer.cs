// Stand-in for the game's request server (account requests such as DeleteUser): runs in-process, no socket.
// It keeps no accounts, so it answers DeleteUser with success and any other request with an error.
using MessagePack;

namespace RequestServerStub
{
	public static class RequestServer
	{
		public static byte[] Handle(string name, byte[] data)
		{
			var request = MessagePackSerializer.Deserialize<S.Request>(data);
			var response = new S.Response();
			if (name == "DeleteUser" && request.DeleteUserRequest != null)
			{
				response.Success = true;
				response.DeleteUserResponse = new S.DeleteUserResponse();
			}
			else
			{
				response.Error = "Unknown request " + name;
			}
			return MessagePackSerializer.Serialize(response);
		}
	}
}
