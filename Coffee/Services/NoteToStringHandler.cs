/*
 * Gives a note's Text after ToASCII as its display text.
 */
using Shark.Components;
using Coffee.Data;
using Coffee.Common;

namespace Coffee.Services
{
    public class NoteToStringHandler : ServiceHandler<NoteData, string>
    {
        protected override string Process(ServiceRequestInfo<NoteData> info)
        {
            return info.Data.Text.ToASCII();
        }
    }
}
