/*
 * Drives a drill-down menu screen. The constructor loads the root menus (parent id 0) from the
 * menu service. DoMenuCommand either replaces Items with a menu's children or, for a menu with no
 * children, hands it to the subclass through DoItemSelected. BackCommand uses SelectedParent to
 * climb one level and reloads that level through the same DoMenu path.
 */
using System.Collections.Generic;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;

namespace TalsaRo.Core.ViewModels
{
    public abstract class BaseHomeViewModel : BaseViewModel
    {
        private IMenuService _menuService;
        private IList<Menu> _items;
        private bool _showDemo;

        public BaseHomeViewModel(IMenuService menuService)
        {
            _menuService = menuService;
            _items = _menuService.ChildMenus(0);
        }

        public IList<Menu> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public bool ShowDemo
        {
            get
            {
                return Setting.Status == ApplicationStatus.Demo;
            }
            set
            {
                _showDemo = value;
                RaisePropertyChanged(() => ShowDemo);
            }
        }

        public ICommand DoMenuCommand
        {
            get
            {
                return new MvxCommand<Menu>(DoMenu);
            }
        }

        private void DoMenu(Menu menu)
        {
            // A null menu maps to id 0, so DoMenu(null) reloads the root level.
            var id = menu == null ? 0 : menu.Id;
            var items = _menuService.ChildMenus(id);
            // Only a menu that has children changes the list; a leaf leaves Items and
            // SelectedParent as they were.
            if (items.Count > 0)
            {
                SelectedParent = menu;
                _items = items;
                RaisePropertyChanged(() => Items);
            }
            else if (menu != null)
            {
                DoItemSelected(menu);
            }
        }

        public Menu SelectedParent { get; set; }

        public IMvxCommand BackCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // At the root, SelectedParent is null and back simply reloads the root menus.
                    if (SelectedParent != null)
                        SelectedParent = _menuService.GetById(SelectedParent.ParentId);

                    DoMenu(SelectedParent);
                });
            }
        }

        /// <summary>
        /// Called only with a non-null menu that has no child menus.
        /// </summary>
        protected abstract void DoItemSelected(Menu menu);
    }
}
