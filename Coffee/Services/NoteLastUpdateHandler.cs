/*
 * Returns DataHelper's last update time for note data; the Note in the request is ignored.
 */
using System;
using Shark.Components;
using Coffee.Data;
using Coffee.Business;
using Coffee.Common;

namespace Coffee.Services
{
    public class NoteLastUpdateHandler : ServiceHandler<Note, DateTime>
    {
        protected override DateTime Process(ServiceRequestInfo<Note> info)
        {
            return DataHelper<NoteData>.LastUpdate;
        }
    }
}
