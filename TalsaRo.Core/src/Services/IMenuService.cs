/*
 * Reads Menu entries: all of them, the children of a parent id, or one by id.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IMenuService
    {
        IList<Menu> AllMenus();
        IList<Menu> ChildMenus(int parentId);
        Menu GetById(int id);
    }
}
