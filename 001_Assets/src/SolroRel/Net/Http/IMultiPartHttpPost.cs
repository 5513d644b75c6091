/*
 * Multipart POST request whose parts are held as a list of MultiPartField entries.
 */
using System.Collections.Generic;
using SolroRel.Net.Http.Model;

namespace SolroRel.Net.Http
{
    public interface IMultiPartHttpPost : IHttpRequest
    {
        IList<MultiPartField> PartFields { get; }
    }
}
