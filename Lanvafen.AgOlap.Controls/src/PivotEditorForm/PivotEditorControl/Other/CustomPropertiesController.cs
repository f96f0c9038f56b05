/*
 * Keeps track of which level member properties are shown for each hierarchy, fetches their values
 * from the server with MDX, and caches the values per member. The Show methods first record the
 * requested properties in _actualCustomProperties, then send generated MDX through the session
 * command provider without waiting. When the query finishes, the members of every axis are merged
 * into the _memberProps cache. The cache is then filtered per hierarchy to the captions still
 * shown, and DisplayedCustomPropertiesUpdated is raised on the application dispatcher thread.
 * Hiding only removes entries from _actualCustomProperties and raises the event again from the
 * cache, with no new query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.PivotEditor;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    internal class CustomPropertiesController
    {
        #region Поля

        /// <summary>
        /// Pairs a level property with the hierarchy string it was requested for.
        /// GetHierarchyCustomProps compares this string with == against each member's
        /// HierarchyUniqueName, so values only appear when the two strings match exactly.
        /// </summary>
        private class LevelPropertyInfoExt
        {
            public LevelPropertyInfoExt(LevelPropertyInfo level, string hierarchy)
            {
                Level = level;
                Hierarchy = hierarchy;
            }

            #region Свойства

            public LevelPropertyInfo Level { get; private set; }

            public string Hierarchy { get; private set; }

            #endregion
        }

        #region Поля
        
        /// <summary>
        /// Builds the MDX text for both Show methods.
        /// </summary>
        private MdxGenerator _mdxGenerator;
        /// <summary>
        /// Mdx команды отправляемые на сервер
        /// </summary>
        private SessionCommandProvider _mdxCommandProvider;

        /// <summary>
        /// Receives the exception of any query whose task faults.
        /// </summary>
        private readonly General.ILogService _logService;
        
       
        
        /// <summary>
        /// Свойства загруженные в таблицу и отображаемые на нем
        /// </summary>
        readonly List<LevelPropertyInfoExt> _actualCustomProperties = new List<LevelPropertyInfoExt>();


        /// <summary>
        /// Коллекция полученных свойств 
        /// </summary>
        readonly List<DataMemberCustomProperties> _memberProps = new List<DataMemberCustomProperties>();
        

        #endregion

        #endregion

        #region Конструкторы
        /// <summary>
        /// No argument is checked here; a null command provider only surfaces when a Show method
        /// throws NullReferenceException.
        /// </summary>
        public CustomPropertiesController(MdxGenerator mdxGenerator, SessionCommandProvider mdxCommandProvider, General.ILogService logService)
        {
            _mdxGenerator = mdxGenerator;
            _mdxCommandProvider = mdxCommandProvider;
            _logService = logService;
        }
        #endregion

        #region События

        /// <summary>
        /// Carries a per-hierarchy snapshot of copied members, not the live cache, after a query
        /// completes with raiseEvent set, and after every HideCustomProperty.
        /// </summary>
        public event EventHandler<CustomPropertiesArgs> DisplayedCustomPropertiesUpdated;

        #endregion
        
        #region Методы

        protected virtual void OnDisplayedCustomPropertiesUpdated(List<HierarchyCustomProperties> hierarchy)
        {
            // The query continuation runs off the UI thread, so CheckAccess picks between calling
            // handlers directly and queueing them with BeginInvoke. In the queued case this method
            // returns before any handler runs, and the handler field is read again inside the
            // lambda.
            var checkedAccess = Application.Current.Dispatcher.CheckAccess();
            if (checkedAccess)
            {
                var handler = DisplayedCustomPropertiesUpdated;
                if (handler != null)
                {

                    handler(this, new CustomPropertiesArgs(hierarchy));
                }
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(
                    () =>
                        {
                            var handler = DisplayedCustomPropertiesUpdated;
                            if (handler != null)
                            {
                                handler(this, new CustomPropertiesArgs(hierarchy));
                            }
                        });
            }



          
        }
        /// <summary>
        /// Отобразить свойтсва уровня
        /// </summary>
        /// <param name="propInfo"></param>
        /// <param name="hierarchy"></param>
        /// <param name="members"></param>
        public void ShowCustomProperty(IEnumerable<LevelPropertyInfo> propInfo, string hierarchy, List<MemberData> members)
        {
            if (_mdxCommandProvider == null)
            {
                throw new NullReferenceException("_mdxCommandProvider");
            }

            // Each property becomes "hierarchy.[Caption]"; hierarchy "[Product].[Category]" with
            // caption "Color" gives "[Product].[Category].[Color]".
            var propsList = new List<string>();

            foreach (var updateClausePropertyTuples in propInfo)
            {
                var lp = new LevelPropertyInfoExt(updateClausePropertyTuples, hierarchy);
                // Registration happens before the query is sent, so IsShowCustomProperty already
                // reports the property as shown while the query runs, and still does if it fails.
                _actualCustomProperties.Add(lp);
                propsList.Add(String.Format("{0}.[{1}]", hierarchy, updateClausePropertyTuples.Caption));
            }

            // Only the given members are asked for these properties.
            var mdx = _mdxGenerator.GetCustomPropertiesMdx(members, propsList);
            ExecuteQuery(mdx);
        }

        /// <summary>
        /// Отобразить свойтсва уровня
        /// </summary>
        /// <param name="customProps"></param>
        public void ShowCustomProperties(IEnumerable<CustomPropertiesHierarchy> customProps)
        {
            if (_mdxCommandProvider == null)
            {
                throw new NullReferenceException("_mdxCommandProvider");
            }
            // Flattens every hierarchy's property list into LevelPropertyInfoExt entries tagged
            // with that hierarchy's name.
            var lst = from customPropertiesHierarchy in customProps
                      let hierarchy = customPropertiesHierarchy.Hierarchy
                      from levelProp in from levelPropertyInfo in customPropertiesHierarchy.Properties
                                        select new LevelPropertyInfoExt(levelPropertyInfo, hierarchy)
                      select levelProp;
            foreach (var levelPropertyInfoExt in lst)
            {
                // Only levels not yet registered are added, so repeated calls leave one entry per
                // level, and it keeps the hierarchy from its first registration.
                if (!_actualCustomProperties.Select(p => p.Level).ToList().Contains(levelPropertyInfoExt.Level))
                {
                    _actualCustomProperties.Add(levelPropertyInfoExt);
                }
            }
            
            // The generator gets the whole input, including properties that were already
            // registered, so their values are fetched again.
            var mdx = _mdxGenerator.GetCustomPropertiesMdx(customProps);
            ExecuteQuery(mdx);
        }
        /// <summary>
        /// Отображает свойтсва уровня сразу на всех строках и колонках
        /// </summary>
        /// <param name="query"></param>
        private void ExecuteQuery(string query)
        {
          
            // Select returns a task; ExecuteQuery returns at once, and results arrive later
            // through the continuation.
            var submitTask = _mdxCommandProvider.Select(query);
            // Runs off the UI thread when the query completes; a failed query is logged, as
            // OriginalStructureGenerator and PivotEditorCntrl.UpdateData log theirs, and the shown
            // values stay as they were.
            submitTask.ContinueWith(result =>
                {
                    if (result.IsFaulted)
                    {
                        _logService.LogError(this, result.Exception);
                        return;
                    }
                    // Always raises the event, so the UI is refreshed after every completed query.
                    ExtractCustomProperties(result.Result.Axes, true);
                });
           
        }

        /// <summary>
        /// With raiseEvent false only the cache is updated, and the computed snapshot is discarded.
        /// </summary>
        public void ExtractCustomProperties(IEnumerable<AxisData> axes, bool raiseEvent)
        {
             var dataMembers = new List<MemberData>();

            foreach (AxisData axis in axes)
            {
                // Members of all axes are gathered together; a member found on two axes is
                // processed twice, and the second pass overwrites the same cache entry.
                dataMembers.AddRange(axis.Members.Select(p=>p.Value));
            }

            // The cache is filled before the snapshot is built, so the snapshot already holds this
            // query's values.
            FillProps(dataMembers);
            //----------------------------------------------
            var hierarchyCustomProperties = GetHierarchyCustomProps();
            //----------------------------------------------
            if (raiseEvent)
            {
                OnDisplayedCustomPropertiesUpdated(hierarchyCustomProperties);
            }
        }

        private bool IsGeneratedEventPropertiesUpdated(IEnumerable<HierarchyCustomProperties> hierarchyCustomProperties)
        {
            foreach (HierarchyCustomProperties hierarchyProperties in hierarchyCustomProperties)
            {
                var allCount = hierarchyProperties.CustomProperties.Count();
                var dataMemberCustomPropertieses = hierarchyProperties.MemberProps.FirstOrDefault();
                if (dataMemberCustomPropertieses == null) return false;

                if (dataMemberCustomPropertieses.CustomProps.Count != allCount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For each hierarchy it copies every cached member of that hierarchy and keeps only the
        /// captions still shown. With shown captions {Color} and a cached member holding Color and
        /// Size, the copy holds only Color. A hierarchy with shown properties but no cached members
        /// still yields an entry with an empty member list.
        /// </summary>
        private List<HierarchyCustomProperties> GetHierarchyCustomProps()
        {
            var hierarcyCustomProps = new List<HierarchyCustomProperties>();
            // Distinct keeps first-registration order, which fixes the order of hierarchies in the
            // snapshot.
            var allHierarchies = _actualCustomProperties.Select(p => p.Hierarchy).Distinct().ToList();
            foreach (var hierarchyElement in allHierarchies)
            {
                var currentHierarchy = hierarchyElement;

                var necessaryProperties = _actualCustomProperties.Where(p => p.Hierarchy == currentHierarchy).Select(p => p.Level.Caption).ToList();

                var currentHierProps = _memberProps.Where(p => p.HierarchyUniqueName == currentHierarchy).ToList();

                var newCustomPropertieses = new List<DataMemberCustomProperties>();
                foreach (var currentHierProp in currentHierProps)
                {
                    var clone = new DataMemberCustomProperties(currentHierProp.UniqueNameMemberData, currentHierProp.HierarchyUniqueName);

                    foreach (var customProp in currentHierProp.CustomProps)
                    {
                        if (necessaryProperties.Contains(customProp.Key))
                        {
                            clone.CustomProps[customProp.Key] = customProp.Value;
                        }
                    }

                    newCustomPropertieses.Add(clone);
                }

                hierarcyCustomProps.Add(new HierarchyCustomProperties(currentHierarchy, newCustomPropertieses, necessaryProperties));
            }

            return hierarcyCustomProps;
        }
        /// <summary>
        /// Обработать полученные данные
        /// </summary>
        /// <param name="dataMembers"></param>
        private void FillProps(IEnumerable<MemberData> dataMembers)
        {
            foreach (MemberData member in dataMembers)
            {
                // One cache entry per unique name is expected, because entries are only created
                // when none exists; Single throws if there are more.
                var currentMembers = _memberProps.Where(p => p.UniqueNameMemberData == member.UniqueName).ToList();

                if (currentMembers.Any())
                {
                    var currentMember = currentMembers.Single();
                    foreach (var memberProperty in member.MemberProperties)
                    {
                        // Captions are matched against the registered properties of every
                        // hierarchy, not just this member's. Unregistered captions are dropped,
                        // and a null value is stored as an empty string.
                        if (_actualCustomProperties.Any(p => p.Level.Caption == memberProperty.Key))
                        {
                            currentMember.CustomProps[memberProperty.Key] = memberProperty.Value.Value == null ? string.Empty : memberProperty.Value.Value.ToString();
                        }
                    }
                }
                else
                {
                    // The member's own HierarchyUniqueName is stored; GetHierarchyCustomProps
                    // groups the cache by it.
                    var newDataMember = new DataMemberCustomProperties(member.UniqueName, member.HierarchyUniqueName);


                    foreach (var memberProperty in member.MemberProperties)
                    {
                        if (_actualCustomProperties.Any(p => p.Level.Caption == memberProperty.Key))
                        {
                            newDataMember.CustomProps[memberProperty.Key] = memberProperty.Value.Value == null ? string.Empty : memberProperty.Value.Value.ToString();
                        }
                    }

                    _memberProps.Add(newDataMember);
                }
            }
        }

        public void HideCustomProperty(IEnumerable<LevelPropertyInfo> properties)
        {
            foreach (var levelPropertyInfo in properties)
            {
                // Single throws InvalidOperationException if a property is not registered or is
                // registered more than once.
                var levProp = _actualCustomProperties.Single(level => level.Level == levelPropertyInfo);
                _actualCustomProperties.Remove(levProp);
            }
            

            // Cached values are kept; the property disappears only because the snapshot filters it
            // out, so no server round trip is needed.
            List<HierarchyCustomProperties> hierarchyCustomProperties = GetHierarchyCustomProps();

            OnDisplayedCustomPropertiesUpdated(hierarchyCustomProperties);
        }

        public bool IsShowCustomProperty(LevelPropertyInfo propInfo)
        {
            return _actualCustomProperties.Any(level => level.Level == propInfo);
        }

        public List<string> GetNecessaryCustomProperties(string hierarchy)
        {
            // Uses the same "hierarchy.[Caption]" format that ShowCustomProperty sends, for the
            // properties still shown in that hierarchy.
            var props = _actualCustomProperties.Where(p => p.Hierarchy == hierarchy).Select(p => String.Format("{0}.[{1}]", hierarchy, p.Level.Caption)).ToList();
            return props;
        }
        #endregion
    }
}
