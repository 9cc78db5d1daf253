/*
 * Reports every note as available, even a null payload, by always returning true.
 */
using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class NoteAvailableHandler : ServiceHandler<NoteData, bool>
	{
		protected override bool Process (ServiceRequestInfo<NoteData> info)
		{
			return true;
		}
	}
}
