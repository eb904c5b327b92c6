/*
 * Declares a single lookup that returns a Member by an untyped object key.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IMemberService
    {
        Member FindById (object id);
    }
}
