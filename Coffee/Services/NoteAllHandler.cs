using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class NoteAllHandler : ServiceHandler<Note, ulong[]>
    {
        protected override ulong[] Process(ServiceRequestInfo<Note> info)
        {
            // Returns the IDs of all cached notes in cache order.
            return Cache<ulong, NoteData>.Keys;
        }
    }
}
