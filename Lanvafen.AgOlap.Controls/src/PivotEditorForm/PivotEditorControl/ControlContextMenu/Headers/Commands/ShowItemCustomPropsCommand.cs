/*
 * Implements the checkable custom-property menu items. The abstract base turns a click into a
 * toggle: when its items count as checked it hides them, otherwise it shows the ones not yet
 * shown. When showing, it passes the header's hierarchy and that hierarchy's axis members to the
 * controller. One subclass covers a single property; the other covers a whole list and reports a
 * three-state check.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal abstract class ShowItemCustomPropsCommandBase : MenuItemBaseCommand, IMenuCheckBoxItemCommand
    {
        private readonly CustomPropertiesController _customPropertiesController;

        protected ShowItemCustomPropsCommandBase(CustomPropertiesController customPropertiesController)
        {
            _customPropertiesController = customPropertiesController;
        }

        public override void Execute(object parameter)
        {
            var headerData = (BLL.MemberEventData)parameter;
            // Only a true state hides; false and the mixed null state both show, so clicking a
            // partly checked All item shows the remaining properties. Each branch filters the list
            // so that only properties whose state actually changes are passed on.
            if (IsChecked == true)
            {
                _customPropertiesController.HideCustomProperty(
                    Properties.Where(p => _customPropertiesController.IsShowCustomProperty(p)));
            }
            else
            {
                // The member list holds only the axis members whose hierarchy matches the clicked
                // header's hierarchy.
                _customPropertiesController.ShowCustomProperty(
                    Properties.Where(p => !_customPropertiesController.IsShowCustomProperty(p)),
                    headerData.Data.HierarchyUniqueName,
                    headerData.Axis.Members.Where(member => member.Value.HierarchyUniqueName == headerData.Data.HierarchyUniqueName).Select(p => p.Value).ToList());
            }
        }

        protected CustomPropertiesController CustomPropertiesController
        {
            get { return _customPropertiesController; }
        }

        protected abstract List<LevelPropertyInfo> Properties { get; }

        public abstract bool? IsChecked
        {
            get;
        }
    }

    internal class ShowItemCustomPropsCommand : ShowItemCustomPropsCommandBase
    {
        private readonly LevelPropertyInfo _levelPropertyInfo;

        public ShowItemCustomPropsCommand(
            LevelPropertyInfo levelPropertyInfo,
            CustomPropertiesController customPropertiesController) : base(customPropertiesController)
        {
            this._levelPropertyInfo = levelPropertyInfo;
        }

        public override string Caption
        {
            get { return _levelPropertyInfo.Caption; }
        }

        /// <summary>
        /// Checked exactly when the controller currently shows this one property.
        /// </summary>
        public override bool? IsChecked
        {
            get { return CustomPropertiesController.IsShowCustomProperty(_levelPropertyInfo); }
        }

        /// <summary>
        /// A new one-element list is returned on every read, so the base class always works on this
        /// single property.
        /// </summary>
        protected override List<LevelPropertyInfo> Properties
        {
            get { return new List<LevelPropertyInfo> {this._levelPropertyInfo}; }
        }

    }

    internal class ShowAllCustomPropsCommand : ShowItemCustomPropsCommandBase
    {
        private readonly List<LevelPropertyInfo> _levelPropertyInfo;

        public ShowAllCustomPropsCommand(List<LevelPropertyInfo> levelPropertyInfo, CustomPropertiesController customPropertiesController)
            : base(customPropertiesController)
        {
            this._levelPropertyInfo = levelPropertyInfo;
        }

        public override string Caption
        {
            get { return Localization.All; }
        }

        public override bool? IsChecked
        {
            get
            {
                // Returns true when every property is shown, false when none is, and null
                // otherwise. Example: 1 of 3 shown gives null. An empty list gives true, because
                // the first test matches 0 == 0.
                var count = _levelPropertyInfo.Count(l => CustomPropertiesController.IsShowCustomProperty(l));
                if (count == _levelPropertyInfo.Count)
                    return true;
                if (count == 0)
                    return false;
                return null;
            }
        }

        protected override List<LevelPropertyInfo> Properties
        {
            get { return _levelPropertyInfo; }
        }
    }
}
