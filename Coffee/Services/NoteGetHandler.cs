/*
 * Answers a Note request with the NoteData cached under that note's ID.
 */
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
  public class NoteGetHandler : ServiceHandler<Note, NoteData>
  {
    protected override NoteData Process(ServiceRequestInfo<Note> info)
    {
      return Cache<ulong, NoteData>.Get(info.Data.ID);
    }
  }
}
