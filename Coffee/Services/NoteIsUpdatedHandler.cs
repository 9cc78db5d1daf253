/*
 * Returns whether note data was updated through DataHelper since the last call, and resets the
 * flag so it reports only later updates.
 */
using Shark;
using Shark.Components;
using Shark.Networking;

using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class NoteIsUpdatedHandler : ServiceHandler<Note, bool>
    {
        protected override bool Process(ServiceRequestInfo<Note> info)
        {
            var result = DataHelper<NoteData>.IsUpdated;
            DataHelper<NoteData>.IsUpdated = false;

            return result;
        }
    }
}
