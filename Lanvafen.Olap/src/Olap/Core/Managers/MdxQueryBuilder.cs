/*
 * Turns a pivot-style layout held in QueryBuilderParameters into MDX text: a SELECT query for
 * reading, and a SET clause template for cube write-back. Each area item (hierarchy, level,
 * measure, KPI, named set, calculated item, or the Values placeholder) becomes a set expression.
 * The row and column lists become axes in one of three styles, picked by the QueryBuilderKind that
 * the public instance holds. Filter-area items feed the WHERE slicer and a subselect, and filters
 * on axis items become nested subselects around the cube. BuildQuery edits the parameters'
 * calculated member and named set lists, first removing helper entries left by an earlier call, so
 * these lists act as state shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;


namespace Lanvafen.Olap.Core.Managers
{
	/// <summary>
	/// Implements IMdxQueryBuilder as three shared instances that differ only in the
	/// QueryBuilderKind given to the private constructor; each call is forwarded to the static
	/// MdxQueryBuilderImpl with that kind.
	/// </summary>
	public class MdxQueryBuilder : IMdxQueryBuilder
	{
		/// <summary>
		/// Builds axes by plain CrossJoin of the item sets and, when a QueryTransform is given,
		/// applies it afterwards to the finished query text through DefaultQueryTransformEvaluator.
		/// </summary>
		public static readonly IMdxQueryBuilder Default = new MdxQueryBuilder(QueryBuilderKind.Default);

		/// <summary>
		/// Applies expand, collapse and drill-down actions to each axis item's own set before the
		/// items are joined with the * operator; the finished query gets no separate transform
		/// pass.
		/// </summary>
		public static readonly IMdxQueryBuilder Excel = new MdxQueryBuilder(QueryBuilderKind.Excel);

		/// <summary>
		/// Applies expand, collapse and drill-down actions to the whole product of the items built
		/// so far, and the finished query gets no separate transform pass.
		/// </summary>
		public static readonly IMdxQueryBuilder Nested = new MdxQueryBuilder(QueryBuilderKind.Nested);

		/// <summary>
		/// Fixed at construction; it selects the axis builder in BuildQuery, and BuildUpdateScript
		/// does not read it.
		/// </summary>
		private readonly QueryBuilderKind _mode;
		/// <summary>
		/// Private, so the three static fields are the only instances.
		/// </summary>
		private MdxQueryBuilder(QueryBuilderKind mode)
		{
			this._mode = mode;
		}
		/// <summary>
		/// Passes the instance's kind on; a null queryTransform yields the query with no expand,
		/// collapse or drill-down changes for any kind.
		/// </summary>
		public string BuildQuery(QueryBuilderParameters queryBuilderParameters, QueryTransform queryTransform)
		{
			return Lanvafen.Olap.Core.Managers.MdxQueryBuilder.MdxQueryBuilderImpl.BuildQuery(queryBuilderParameters, queryTransform,
				this._mode);
		}
		/// <summary>
		/// The write-back script does not depend on the kind, so all three instances return the
		/// same text for the same parameters.
		/// </summary>
		public string BuildUpdateScript(QueryBuilderParameters queryBuilderParameters)
		{
			return Lanvafen.Olap.Core.Managers.MdxQueryBuilder.MdxQueryBuilderImpl.BuildUpdateScript(queryBuilderParameters);
		}

		/// <summary>
		/// Stateless static helpers: all input arrives through QueryBuilderParameters and
		/// QueryTransform, and the only side effect is BuildQuery editing the parameters'
		/// calculated member and named set lists.
		/// </summary>
		private static class MdxQueryBuilderImpl
		{
		


			/// <summary>
			/// Chooses the FROM target: a non-empty SubCube text takes precedence over CubeName,
			/// and both go through OlapHelper for query formatting. The result is the innermost
			/// source that any subselects wrap.
			/// </summary>
			private static string BuildFromSet(QueryBuilderParameters parameters)
			{
				if (!string.IsNullOrEmpty(parameters.SubCube))
				{
					return OlapHelper.ConvertSubCubeToQueryStyle(parameters.SubCube);
				}

				return OlapHelper.ConvertToQueryStyle(parameters.CubeName);
			}

			/// <summary>
			/// Получить из параметра QueryBuilderParameters вычисляемый выражение по его имени
			/// </summary>
			/// <param name="parameters">QueryBuilderParameters</param>
			/// <param name="name">Имя вычисляемого выражения</param>
			/// <returns>CalculationInfoBase</returns>
			private static CalculationInfoBase GetCalculatedMember(QueryBuilderParameters parameters, string name)
			{
				// A null list means no calculated members are defined, so every lookup misses.
				// Names are compared with ==, which is ordinal and case-sensitive, and the first
				// match wins when names repeat.
				if (parameters.CalculatedMembers == null)
				{
					return null;
				}

				return parameters.CalculatedMembers.Cast<CalculationInfoBase>().FirstOrDefault(info => info.Name == name);
			}

			/// <summary>
			/// Получить из параметра QueryBuilderParameters набора по его имени
			/// </summary>
			/// <param name="parameters">QueryBuilderParameters</param>
			/// <param name="name">Имя набора</param>
			/// <returns>CalculationInfoBase</returns>
			private static CalculationInfoBase GetCalculatedNamedSet(QueryBuilderParameters parameters, string name)
			{
				// Same lookup rules as GetCalculatedMember, applied to the named set list.
				if (parameters.CalculatedNamedSets == null)
				{
					return null;
				}

				return parameters.CalculatedNamedSets.Cast<CalculationInfoBase>().FirstOrDefault(info => info.Name == name);
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			/// <param name="itemWrapper">AreaItemWrapper</param>
			/// <param name="getCalculatedMember">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="getCalculatedNamedSet">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="setting">Настройки конструктора</param>
			/// <param name="dataAreaWrappers">Коллекция AreaItemWrapper из области </param>
			private static String BuildSet_DesignerAreaItem(AreaItemWrapper itemWrapper, Func<string, CalculationInfoBase> getCalculatedMember, Func<string, CalculationInfoBase> getCalculatedNamedSet, IEnumerable<AreaItemWrapper> dataAreaWrappers, MDXDesignerSettingWrapper setting)
			{
				// The Values item stands for every data-area item at once, so it becomes a braced,
				// comma-separated list of their names rather than one member set. Example: a
				// measure [Measures].[Qty] and a resolvable calculated member [Measures].[Margin]
				// give {[Measures].[Qty], [Measures].[Margin]}.
				if (itemWrapper is Values_AreaItemWrapper)
				{
					string result = String.Empty;
					// With no data-area list the result stays empty, and the axis builders drop
					// empty sets.
					if (dataAreaWrappers != null)
					{
						// Собираем запрос из формы конструктора запроса
						foreach (var wrapper in dataAreaWrappers)
						{
							string tmpMeasureName = String.Empty;

							// Стандартная MEASURE с источника
							Measure_AreaItemWrapper unwrappedMeasure = wrapper as Measure_AreaItemWrapper;
							if (unwrappedMeasure != null)
							{
								tmpMeasureName = unwrappedMeasure.UniqueName;
							}

							// KPI
							if (wrapper is Kpi_AreaItemWrapper)
							{
								// The call passes a setting rather than a wrapper list, so it
								// picks the overload without the Values branch and cannot recurse
								// into it. A part with no expression gives an empty name, which is
								// skipped below as an empty measure name is.
								tmpMeasureName = BuildSet_DesignerAreaItem(wrapper, getCalculatedMember,
									getCalculatedNamedSet, setting);
							}

							// A calculated member missing from the parameters' definitions leaves
							// the name empty, so it is left out of the list rather than written as
							// an undefined name.
							CalculatedMember_AreaItemWrapper unwrappedCalcMember = wrapper as CalculatedMember_AreaItemWrapper;
							if (unwrappedCalcMember != null)
							{
								CalculationInfoBase calculatedMeasureInfo = getCalculatedMember.Invoke(unwrappedCalcMember.Name);
								if (calculatedMeasureInfo != null)
								{
									tmpMeasureName = calculatedMeasureInfo.Name;
								}
							}

							// The comma goes only between non-empty names, so skipped items never
							// leave a doubled or trailing comma.
							if (!String.IsNullOrEmpty(tmpMeasureName))
							{
								if (!String.IsNullOrEmpty(result))
								{
									result += ", ";
								}

								result += tmpMeasureName;
							}
						}
					}

					if (!String.IsNullOrEmpty(result))
					{
						result = "{" + result + "}";
					}

					return result;
				}

				// Other item kinds take the single-item builder. A non-empty set is wrapped in
				// HIERARCHIZE so its members come in hierarchy order, while an empty one stays
				// empty for the caller to filter out.
				var itemSetContentMdx = BuildSet_DesignerAreaItem(itemWrapper, getCalculatedMember, getCalculatedNamedSet,
					setting);
				if (!String.IsNullOrEmpty(itemSetContentMdx))
				{
					itemSetContentMdx = $"HIERARCHIZE({itemSetContentMdx})";
				}

				return itemSetContentMdx;
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper с учетом настроек конструктора
			/// </summary>
			/// <param name="itemWrapper">AreaItemWrapper</param>
			/// <param name="getCalculatedMember">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="getCalculatedNamedSet">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="setting">Настройки конструктора</param>
			private static String BuildSet_DesignerAreaItem(AreaItemWrapper itemWrapper, Func<string, CalculationInfoBase> getCalculatedMember, Func<string, CalculationInfoBase> getCalculatedNamedSet, MDXDesignerSettingWrapper setting)
			{
				// Core per-item builder: it tests the item against each wrapper type in turn and
				// returns at the first kind that yields text. Hierarchy and level items without an
				// active member filter give all members of the first level or of the level, e.g.
				// [Date].[Calendar] gives [Date].[Calendar].Levels(0).Members, or .AllMembers when
				// the setting asks for all members. Measures, named sets, calculated items and KPI
				// parts return bare names.
				var result = String.Empty;

				if (itemWrapper == null)
				{
					return result;
				}

				// A null setting counts as not including all members, so the .Members forms are
				// used.
				var useAllMembers = setting != null && setting.IncludeAllMembers;

				var filteredItem = itemWrapper as Filtered_AreaItemWrapper;
				if (filteredItem != null)
				{
					var membersFilter = filteredItem.CompositeFilter.MembersFilter;
					// An empty FilterSet falls back to the full member set; unlike
					// ShouldUseFilter, a FilterSet of {} is used as given here.
					if (membersFilter.IsUsed && !String.IsNullOrEmpty(membersFilter.FilterSet))
					{
						result = membersFilter.FilterSet;
					}
					else
					{
						var hierItem = itemWrapper as Hierarchy_AreaItemWrapper;
						if (hierItem != null)
						{
							result = String.Format(HIERARCHY_MEMBERS_SET_BLANK(useAllMembers), hierItem.UniqueName);
						}

						var levelItem = itemWrapper as Level_AreaItemWrapper;
						if (levelItem != null)
						{
							result = String.Format(LEVEL_MEMBERS_SET_BLANK(useAllMembers), levelItem.UniqueName);
						}

						// The unfiltered case returns here without braces; a filtered item that is
						// neither a hierarchy nor a level returns an empty string.
						return result;
					}
				}

				var calcMemberItem = itemWrapper as CalculatedMember_AreaItemWrapper;
				// The lookup delegates may be null, as the one-argument overload passes; then
				// calculated items are not resolved, fall through the later checks and end with an
				// empty result.
				if (calcMemberItem != null && getCalculatedMember != null)
				{
					var calculatedMemberInfo = getCalculatedMember.Invoke(calcMemberItem.Name);
					if (calculatedMemberInfo != null)
					{
						return calculatedMemberInfo.Name;
					}
				}

				var calcNamedSetItem = itemWrapper as CalculatedNamedSet_AreaItemWrapper;
				if (calcNamedSetItem != null && getCalculatedNamedSet != null)
				{
					var calcNamedSetInfo = getCalculatedNamedSet.Invoke(calcNamedSetItem.Name);
					if (calcNamedSetInfo != null)
					{
						return calcNamedSetInfo.Name;
					}
				}

				var namedSetItem = itemWrapper as NamedSet_AreaItemWrapper;
				if (namedSetItem != null)
				{
					// A named set is referenced by its name in query form, not by expanding its
					// expression.
					return OlapHelper.ConvertToQueryStyle(namedSetItem.Name);
				}

				var measureItem = itemWrapper as Measure_AreaItemWrapper;
				if (measureItem != null)
				{
					return measureItem.UniqueName;
				}

				var kpiItem = itemWrapper as Kpi_AreaItemWrapper;
				if (kpiItem != null)
				{
					// Each KPI part uses its custom expression only when one is set for the part
					// that matches Type; otherwise the item falls through and yields an empty
					// string.
					if (kpiItem.Type == KpiControlType.Goal &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiGoal))
					{
						return kpiItem.Custom_KpiGoal;
					}

					if (kpiItem.Type == KpiControlType.Value &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiValue))
					{
						return kpiItem.Custom_KpiValue;
					}

					if (kpiItem.Type == KpiControlType.Status &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiStatus))
					{
						return kpiItem.Custom_KpiStatus;
					}

					if (kpiItem.Type == KpiControlType.Trend &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiTrend))
					{
						return kpiItem.Custom_KpiTrend;
					}
				}

				// Only the filter-set path reaches this point with text, so the braces apply to
				// FilterSet values alone.
				if (!String.IsNullOrEmpty(result))
				{
					result = "{" + result + "}";
				}

				return result;
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			/// <param name="itemWrapper">AreaItemWrapper</param>
			/// <param name="getCalculatedMember">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="getCalculatedNamedSet">Функция возращающая CalculationInfoBase по имени</param>
			private static String BuildSet_DesignerAreaItem(AreaItemWrapper itemWrapper, Func<string, CalculationInfoBase> getCalculatedMember, Func<string, CalculationInfoBase> getCalculatedNamedSet)
			{
				// Both optional inputs are null, so a Values item yields an empty string and other
				// items are built without the all-members setting.
				return BuildSet_DesignerAreaItem(itemWrapper, getCalculatedMember, getCalculatedNamedSet, (IEnumerable<AreaItemWrapper>)null, (MDXDesignerSettingWrapper)null);
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			/// <param name="itemWrapper">AreaItemWrapper</param>
			/// <param name="getCalculatedMember">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="getCalculatedNamedSet">Функция возращающая CalculationInfoBase по имени</param>
			/// <param name="dataAreaWrappers">Коллекция AreaItemWrapper из области </param>
			private static String BuildSet_DesignerAreaItem(AreaItemWrapper itemWrapper, Func<string, CalculationInfoBase> getCalculatedMember, Func<string, CalculationInfoBase> getCalculatedNamedSet, IEnumerable<AreaItemWrapper> dataAreaWrappers)
			{
				// A null setting means levels and hierarchies use .Members rather than
				// .AllMembers.
				return BuildSet_DesignerAreaItem(itemWrapper, getCalculatedMember, getCalculatedNamedSet, dataAreaWrappers, (MDXDesignerSettingWrapper)null);
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			/// <param name="itemWrapper">AreaItemWrapper</param>
			private static String BuildSet_DesignerAreaItem(AreaItemWrapper itemWrapper)
			{
				// Without lookup delegates, calculated members and calculated named sets resolve
				// to nothing, and a Values item gives an empty string.
				return BuildSet_DesignerAreaItem(itemWrapper, null, null, (IEnumerable<AreaItemWrapper>)null, (MDXDesignerSettingWrapper)null);
			}

			/// <summary>
			/// Формирует оси: строки, колонки
			/// </summary>
			private static string BuildAreaSet(QueryBuilderParameters parameters, IEnumerable<AreaItemWrapper> area)
			{
				// Default axis: each item's set is built, empty ones are dropped, and the rest are
				// nested in right-leaning CrossJoin calls. Example: sets A, B, C give CrossJoin(A,
				// CrossJoin(B, C)); one set is returned alone, and no sets give an empty string,
				// which BuildQuery reads as no axis.
				string result = String.Empty;

				if (area == null)
				{
					// Нечего
					return result;
				}

				var exp = area.Select
                    (
                        wrapper => BuildSet_DesignerAreaItem(wrapper, p => GetCalculatedMember(parameters, p), p => GetCalculatedNamedSet(parameters, p), parameters.AreaWrappersData, parameters.MdxDesignerSetting)
                    ).Where
                    (
                        tmp => !String.IsNullOrEmpty(tmp)
                    );

                List<string> ax = exp.ToList();
				if (ax.Count > 0)
				{
					if (ax.Count == 1)
					{
						result = ax[0];
					}
					else
					{
						// needCloseBrackets counts the opened CrossJoin calls, one per set except
						// the last, so the closing loop balances them exactly.
						int i = 0;
						int needCloseBrackets = 0;
						foreach (var tmpExp in ax)
						{
							if (i > 0)
							{
								result += ", ";
							}

							if (i < ax.Count - 1)
							{
								result += "CrossJoin(";
								needCloseBrackets++;
							}

							result += tmpExp;
							i++;
						}

						for (int j = 0; j < needCloseBrackets; j++)
						{
							result += ")";
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Формирует иерархичнные оси: строки, колонки
			/// </summary>
			private static String BuildAreaSetNested(QueryBuilderParameters parameters, QueryTransform queryTransform, IEnumerable<AreaItemWrapper> area)
			{
				// Nested axis: items are joined with *, and after each item the whole product so
				// far is reshaped by that item's expand, collapse and drill-down actions. An item
				// spanning several hierarchies is aliased with a fresh GUID name, so its parts can
				// be referenced through EXTRACT.
				var result = String.Empty;

				if (area == null) { return result; }

				var hList = new List<String>();

				foreach (var wrapper in area)
				{
                    var exp = BuildSet_DesignerAreaItem(wrapper, p => GetCalculatedMember(parameters, p),
                        p => GetCalculatedNamedSet(parameters, p), parameters.AreaWrappersData, parameters.MdxDesignerSetting);

                    // hList keeps the hierarchies of this item and of all earlier ones; they
                    // become the tuple positions for action members, so a tuple can fix members of
                    // earlier items too.
                    var hs = parameters.GetHierarchies(wrapper);
                    hList.AddRange(hs);

                    // A new GUID for each item keeps aliases unique within one query.
                    var alid = $"[{Guid.NewGuid()}]";
                    // Tuple template keyed by hierarchy: this item's positions become
                    // EXTRACT(alias, hierarchy) when it has more than one hierarchy, and every
                    // other position starts as null. An action is recorded only if the action
                    // member and its ancestors fill all null positions.
                    var orginalHsDict = new Dictionary<string, string>();
                    foreach (var itm in hList)
                    {
                        if (hs.Count() > 1 && hs.Contains(itm))
                        {
                            orginalHsDict.Add(itm, $"EXTRACT({alid}, {itm})");
                        }
                        else
                        {
                            orginalHsDict.Add(itm, null);
                        }
                    }

					// здесь только исключения
					var hsDic = new Dictionary<string, string>();
					// Per hierarchy, keyed by the concatenated tuple text: members2Exclude holds
					// expanded tuples that DrillDownMember later opens, and members2Include holds
					// collapsed tuples whose descendants are later subtracted.
					var members2ExcludeForEachHierarchy = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
					var members2IncludeForEachHierarchy = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
					foreach (var h in hs)
					{
						var members2Exclude = new Dictionary<string, Dictionary<string, string>>();
						members2ExcludeForEachHierarchy.Add(h, members2Exclude);

						var members2Include = new Dictionary<string, Dictionary<string, string>>();
						members2IncludeForEachHierarchy.Add(h, members2Include);

						if (queryTransform != null)
						{
							// Actions run in list order and cancel each other: an expand of a
							// tuple with a pending collapse removes the collapse, and a collapse
							// removes a pending expand. Example: expand M, then collapse M, leaves
							// neither map holding M.
							foreach (var mAction in queryTransform.MemberActions)
							{
								//EXPAND
								if (mAction is MemberActionExpand)
								{
									var actionEx = (MemberActionExpand)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										// Each action gets its own copy of the template, so
										// filling one tuple leaves the others unchanged.
										var clone = new Dictionary<string, string>(orginalHsDict);

										var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
										// Ancestors are applied in reverse list order, so when two
										// ancestors share a hierarchy, the one earlier in the list
										// is written last and wins.
										forIncludeList.Reverse();
										foreach (var ancestor in forIncludeList)
										{
											if (clone.ContainsKey(ancestor.HierarchyUniqueName))
											{
												clone[ancestor.HierarchyUniqueName] = ancestor.UniqueName;
											}
										}

										clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;

										// The key joins the tuple values without separators, so
										// repeated actions on an equal tuple map to one entry.
										var tmpKey = String.Concat(clone.Values);
										if (!clone.ContainsValue(null))
										{
											if (members2Include.ContainsKey(tmpKey))
											{
												members2Include.Remove(tmpKey);
											}
											else if (!members2Exclude.ContainsKey(tmpKey))
											{
												members2Exclude.Add(tmpKey, clone);
											}
										}
									}
								}
								//COLLAPSE
								else if (mAction is MemberActionCollapse)
								{
									var actionEx = (MemberActionCollapse)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										var clone = new Dictionary<string, string>(orginalHsDict);

										var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
										forIncludeList.Reverse();
										foreach (var ancestor in forIncludeList)
										{
											if (clone.ContainsKey(ancestor.HierarchyUniqueName))
											{
												clone[ancestor.HierarchyUniqueName] = ancestor.UniqueName;
											}
										}

										clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;

										var tmpKey = String.Concat(clone.Values);
										if (!clone.ContainsValue(null))
										{
											if (members2Exclude.ContainsKey(tmpKey))
											{
												members2Exclude.Remove(tmpKey);
											}
											else if (!members2Include.ContainsKey(tmpKey))
											{
												members2Include.Add(tmpKey, clone);
											}
										}
									}
								}
								//DRILLDOWN
								else if (mAction is MemberActionDrillDown)
								{
									var actionEx = (MemberActionDrillDown)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										// Drill-down replaces this hierarchy's part of the item
										// with the member's children, optionally with calculated
										// members added. With HideSelf the member itself shows
										// only when it has no children; otherwise the member stays
										// before its children, and any pending expand or collapse
										// of the same tuple is dropped.
										string actionSetting = String.Empty;
										actionSetting = $"{actionEx.ActionMemberInfo.UniqueName}.Children";

										if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
										{
											actionSetting = $"AddCalculatedMembers({actionSetting})";
										}

										if (actionEx.HideSelf)
										{
											actionSetting = $"Iif({actionSetting}.Count=0,{actionEx.ActionMemberInfo.UniqueName},{actionSetting})";
										}
										else
										{
											var clone = new Dictionary<string, string>(orginalHsDict);

											var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
											forIncludeList.Reverse();
											foreach (var ancestor in forIncludeList)
											{
												if (clone.ContainsKey(ancestor.HierarchyUniqueName))
												{
													clone[ancestor.HierarchyUniqueName] = ancestor.UniqueName;
												}
											}
											clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;

											var tmpKey = String.Concat(clone.Values);
											if (!clone.ContainsValue(null))
											{
												if (members2Exclude.ContainsKey(tmpKey))
												{
													members2Exclude.Remove(tmpKey);
												}
												if (members2Include.ContainsKey(tmpKey))
												{
													members2Include.Remove(tmpKey);
												}
											}

											// The escaped braces yield {{member}+{children}}, the
											// member followed by its children.
											actionSetting = $"{{{{{actionEx.ActionMemberInfo.UniqueName}}}+{{{actionSetting}}}}}";
										}

										if (actionSetting != String.Empty)
										{
											// A later drill-down on the same hierarchy overwrites
											// an earlier one.
											hsDic[h] = actionSetting;
										}
									}
								}
							}
						}
					}

					// Drilled hierarchies replace the item's set. If only some of its hierarchies
					// were drilled, the rest are extracted from the original set, and the product
					// is extracted back into the item's hierarchy order. Example: hierarchies [A]
					// and [B] with a drill-down D on [A] give Extract(D * Extract(exp, [B]),
					// [A],[B]).
					if (hsDic.Keys.Count > 0)
					{
						var hsDicValuesJoined = string.Join(" * ", hsDic.Values);
						if (hsDic.Keys.Count != hs.Count())
						{
							var atmp = new List<string>();
							foreach (var h in hs)
							{
								if (!hsDic.ContainsKey(h))
								{
									atmp.Add(h);
								}
							}
							hsDicValuesJoined = $"Extract({hsDicValuesJoined} * Extract({exp}, {String.Join(",", atmp)}), {String.Join(",", hs)})";
						}
						exp = hsDicValuesJoined;
					}

				    // The alias is declared on the item's set, so the EXTRACT(alias, ...)
				    // positions in action tuples can refer to it.
				    if (hs.Count() > 1)
				    {
				        exp = $"{{{exp}}} AS {alid}";
				    }

				    if (result != String.Empty)
					{
						result += " * ";
					}

					result += exp;

					// Unlike the Excel builder, the wrapping here applies to result, the product
					// of all items so far, so an action tuple may span hierarchies of earlier
					// items.
					foreach (var h in hs)
					{

						var members2Exclude = members2ExcludeForEachHierarchy[h];
						if (members2Exclude.Count > 0)
						{
							var members2ExcludeAll = new List<string>();
							foreach (var d in members2Exclude.Values)
							{
								members2ExcludeAll.Add($"({String.Join(",", d.Values)})");
							}

							// Expanded tuples such as ([A].&[1]) and ([A].&[2]) form
							// Hierarchize({([A].&[1]),([A].&[2])}), and DrillDownMember opens them
							// recursively on hierarchy h. INCLUDE_CALC_MEMBERS is added when
							// calculated members are requested in drill-downs.
							var members2ExcludeAllSet = $"Hierarchize({{{String.Join(",", members2ExcludeAll)}}})";
							var drillDownOption = String.Empty;
							if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
							{
								drillDownOption = ", INCLUDE_CALC_MEMBERS";
							}
							result = $"DrillDownMember({result},{members2ExcludeAllSet},{h}, RECURSIVE{drillDownOption})";
						}

						var members2Include = members2IncludeForEachHierarchy[h];
						if (members2Include.Count > 0)
						{
							var members2IncludeAll = new List<string>();
							foreach (var pair in members2Include)
							{
								var d = pair.Value;
								// Each collapsed tuple has its own position replaced by
								// Descendants(member, , AFTER), the members below it; subtracting
								// these tuples hides everything beneath the collapsed member but
								// keeps the member. The stored dictionary is edited in place.
								var autoExpandIncludeMembers = $"Descendants({d[h]}, , AFTER)";
								if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
								{
									autoExpandIncludeMembers = $"AddCalculatedMembers({autoExpandIncludeMembers})";
								}

								d[h] = autoExpandIncludeMembers;

								members2IncludeAll.Add($"({String.Join(",", d.Values)})");
							}

							var members2IncludeAllSet = $"{{{String.Join(",", members2IncludeAll)}}}";
							result = $"{{{{{result}}} - {members2IncludeAllSet}}}";
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Формирует иерархичнные оси: строки, колонки для Excel
			/// </summary>
			private static string BuildAreaSetExcel(QueryBuilderParameters parameters, QueryTransform queryTransform, IEnumerable<AreaItemWrapper> area)
			{
				// Excel axis: action handling as in the nested builder, but applied to each item's
				// own set before it is joined with *, and with tuples limited to that item's
				// hierarchies. Expand and collapse entries are keyed by the action member's unique
				// name, so cancelling works per member, whatever its ancestors.
				var needCustomMeasures = true;
				var result = String.Empty;

				if (area == null)
				{
					return result;
				}

				foreach (var wrapper in area)
				{
					var exp = BuildSet_DesignerAreaItem(wrapper, p => GetCalculatedMember(parameters, p),
						p => GetCalculatedNamedSet(parameters, p), parameters.AreaWrappersData,
						parameters.MdxDesignerSetting);

					var hs = parameters.GetHierarchies(wrapper);

					var alid = String.Format("[{0}]", Guid.NewGuid().ToString());
					// The template holds only this item's hierarchies: EXTRACT(alias, hierarchy)
					// for each when there are several, and null when there is one.
					var orginalHsDict = new Dictionary<String, String>();
					foreach (var itm in hs)
					{
						if (hs.Count() > 1)
						{
							orginalHsDict.Add(itm, String.Format("EXTRACT({0}, {1})", alid, itm));
						}
						else
						{
							orginalHsDict.Add(itm, null);
						}
					}

					// здесь только исключения
					var hsDic = new Dictionary<String, String>();
					var members2ExcludeForEachHierarchy = new Dictionary<String, Dictionary<String, Dictionary<String, String>>>();
					var members2IncludeForEachHierarchy = new Dictionary<String, Dictionary<String, Dictionary<String, String>>>();
					foreach (var h in hs)
					{
						var members2Exclude = new Dictionary<string, Dictionary<string, string>>();
						members2ExcludeForEachHierarchy.Add(h, members2Exclude);

						var members2Include = new Dictionary<string, Dictionary<string, string>>();
						members2IncludeForEachHierarchy.Add(h, members2Include);

						if (queryTransform != null)
						{
							foreach (var mAction in queryTransform.MemberActions)
							{
								//EXPAND
								if (mAction is MemberActionExpand)
								{
									var actionEx = (MemberActionExpand)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										// With needCustomMeasures set true above, an expanded
										// tuple holds only this hierarchy's member, e.g.
										// ([Date].&[2]), without ancestors or alias positions.
										var clone = new Dictionary<string, string>();
										if (!needCustomMeasures)
										{

											clone = new Dictionary<string, string>(orginalHsDict);

											var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
											forIncludeList.Reverse();
											foreach (var forInclude in forIncludeList)
											{
												if (clone.ContainsKey(forInclude.HierarchyUniqueName))
												{
													clone[forInclude.HierarchyUniqueName] = forInclude.UniqueName;
												}
											}
											clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;
										}
										else
										{
											clone = new Dictionary<string, string>();
											clone.Add(h, actionEx.ActionMemberInfo.UniqueName);
										}



										var tmpKey = actionEx.ActionMemberInfo.UniqueName;
										if (!clone.ContainsValue(null))
										{
											if (members2Include.ContainsKey(tmpKey))
											{
												members2Include.Remove(tmpKey);
											}
											else if (!members2Exclude.ContainsKey(tmpKey))
											{
												members2Exclude.Add(tmpKey, clone);
											}
										}
									}
								}
								//COLLAPSE
								else if (mAction is MemberActionCollapse)
								{
									var actionEx = (MemberActionCollapse)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										var clone = new Dictionary<string, string>();
										if (!needCustomMeasures)
										{
											clone = new Dictionary<string, string>(orginalHsDict);

											var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
											forIncludeList.Reverse();
											foreach (var forInclude in forIncludeList)
											{
												if (clone.ContainsKey(forInclude.HierarchyUniqueName))
												{
													clone[forInclude.HierarchyUniqueName] = forInclude.UniqueName;
												}
											}
											clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;
										}
										else
										{
											// A collapsed tuple keeps the template's other
											// positions, which are EXTRACT entries when the item
											// has several hierarchies, and puts the member in its
											// own position; for a one-hierarchy item that fills
											// the only null.
											clone = new Dictionary<string, string>(orginalHsDict);
											clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;
										}
										var tmpKey = actionEx.ActionMemberInfo.UniqueName;
											if (!clone.ContainsValue(null))
										{
											if (members2Exclude.ContainsKey(tmpKey))
											{
												members2Exclude.Remove(tmpKey);
											}
											else if (!members2Include.ContainsKey(tmpKey))
											{
												members2Include.Add(tmpKey, clone);
											}
										}
									}
								}
								//DRILLDOWN
								else if (mAction is MemberActionDrillDown)
								{
									var actionEx = (MemberActionDrillDown)mAction;
									if (actionEx.ActionMemberInfo.HierarchyUniqueName == h)
									{
										string actionSetting = string.Empty;
										actionSetting = $"{actionEx.ActionMemberInfo.UniqueName}.Children";

										if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
										{
											actionSetting = $"AddCalculatedMembers({actionSetting})";
										}

										if (actionEx.HideSelf)
										{
											actionSetting = $"Iif({actionSetting}.Count=0,{actionEx.ActionMemberInfo.UniqueName},{actionSetting})";
										}
										else
										{
											var clone = new Dictionary<string, string>(orginalHsDict);

											var forIncludeList = actionEx.ActionMemberInfo.Ancestors.ToList();
											forIncludeList.Reverse();
											foreach (var forInclude in forIncludeList)
											{
												if (clone.ContainsKey(forInclude.HierarchyUniqueName))
												{
													clone[forInclude.HierarchyUniqueName] = forInclude.UniqueName;
												}
											}

											clone[actionEx.ActionMemberInfo.HierarchyUniqueName] = actionEx.ActionMemberInfo.UniqueName;

											var tmpKey = String.Concat(clone.Values);
											if (!clone.ContainsValue(null))
											{
												if (members2Exclude.ContainsKey(tmpKey))
												{
													members2Exclude.Remove(tmpKey);
												}
												if (members2Include.ContainsKey(tmpKey))
												{
													members2Include.Remove(tmpKey);
												}
											}

											actionSetting = $"{{{{{actionEx.ActionMemberInfo.UniqueName}}}+{{{actionSetting}}}}}";
										}

										if (actionSetting != String.Empty)
										{
											hsDic[h] = actionSetting;
										}
									}
								}
							}
						}
					}

					if (hsDic.Keys.Count > 0)
					{
						var hsDicValuesJoined = String.Join(" * ", hsDic.Values);
						if (hsDic.Keys.Count != hs.Count())
						{
							var atmp = new List<String>();
							foreach (var h in hs)
							{
								if (!hsDic.ContainsKey(h))
								{
									atmp.Add(h);
								}
							}
							hsDicValuesJoined = $"Extract({hsDicValuesJoined} * Extract({exp}, {String.Join(",", atmp)}), {String.Join(",", hs)})";
						}
						exp = hsDicValuesJoined;
					}

					if (hs.Count() > 1)
					{
						exp = $"{{{exp}}} AS {alid}";
					}

					foreach (var h in hs)
					{
						var members2Exclude = members2ExcludeForEachHierarchy[h];
						if (members2Exclude.Count > 0)
						{
							var members2ExcludeAll = new List<string>();
							foreach (var d in members2Exclude.Values)
							{
								members2ExcludeAll.Add($"({String.Join(",", d.Values)})");
							}
							var members2ExcludeAllSet = $"Hierarchize({{{String.Join(",", members2ExcludeAll)}}})";

							var drillDownOption = String.Empty;
							if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
							{
								drillDownOption = ", INCLUDE_CALC_MEMBERS";
							}


							// Here DrillDownMember wraps only this item's set, exp, not the
							// product of earlier items.
							exp = $"DrillDownMember({exp},{members2ExcludeAllSet},{h}, RECURSIVE{drillDownOption})";
						}

						var members2Include = members2IncludeForEachHierarchy[h];
						if (members2Include.Count > 0)
						{
							var members2IncludeAll = new List<string>();
							foreach (var pair in members2Include)
							{
								var d = pair.Value;
								var autoExpandIncludeMembers = $"Descendants({d[h]}, , AFTER)";
								if (parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown)
								{
									autoExpandIncludeMembers = $"AddCalculatedMembers({autoExpandIncludeMembers})";
								}

								d[h] = autoExpandIncludeMembers;

								members2IncludeAll.Add($"({String.Join(",", d.Values)})");
							}

							var members2IncludeAllSet = $"{{{String.Join(",", members2IncludeAll)}}}";
							exp = $"{{{{{exp}}} - {members2IncludeAllSet}}}";
						}
					}


					// Each finished item set is appended with the * operator; an empty area yields
					// an empty string.
					if (result != string.Empty)
					{
						result += " * ";
					}
					result += exp;
				}

				return result;
			}

			/// <summary>
			/// Format template in which {0} is a level's unique name; .AllMembers also returns
			/// calculated members, .Members does not.
			/// </summary>
			private static string LEVEL_MEMBERS_SET_BLANK(bool useAllMembers)
			{
				return useAllMembers ? "{0}.AllMembers" : "{0}.Members";
			}

			/// <summary>
			/// Template for a hierarchy's first level, Levels(0), so a hierarchy item starts from
			/// its top level.
			/// </summary>
			private static string HIERARCHY_MEMBERS_SET_BLANK(bool useAllMembers)
			{
				return useAllMembers ? "{0}.Levels(0).AllMembers" : "{0}.Levels(0).Members";
			}
			/// <summary>
			/// Проверяет, нужно ли брать выражение из фильтра
			/// </summary>
			private static bool ShouldUseFilter(Filtered_AreaItemWrapper filteredItem)
			{
				// A filter counts as active only when it is marked used and its FilterSet is
				// neither empty nor the empty-set literal {}; callers then use FilterSet instead
				// of the full member set.
				if (filteredItem == null)
				{
					return false;
				}

				var membersFilter = filteredItem.CompositeFilter.MembersFilter;
				if (membersFilter == null)
				{
					return false;
				}

				return membersFilter.IsUsed && !String.IsNullOrEmpty(membersFilter.FilterSet) &&
					   membersFilter.FilterSet != "{}";
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			private static string BuildItemSet_UseSetting(QueryBuilderParameters parameters, AreaItemWrapper item, MDXDesignerSettingWrapper setting)
			{
				// Item set for slicers, subselects and the single data item. It follows the same
				// type order as BuildSet_DesignerAreaItem, but resolves calculated items from the
				// parameters directly. It also expands a Values item into a braced list of
				// data-area names. Active filter sets and Values lists are braced; hierarchy,
				// level and named items are returned bare.
				var result = String.Empty;

				if (item == null)
				{
					return result;
				}

				var useAllMembers = setting != null && setting.IncludeAllMembers;

				var filteredItem = item as Filtered_AreaItemWrapper;
				if (filteredItem != null)
				{
					if (ShouldUseFilter(filteredItem))
					{
						result = filteredItem.CompositeFilter.MembersFilter.FilterSet;
					}
					else
					{
						var hierItem = item as Hierarchy_AreaItemWrapper;
						if (hierItem != null)
						{
							return String.Format(HIERARCHY_MEMBERS_SET_BLANK(useAllMembers), hierItem.UniqueName);
						}


						var levelItem = item as Level_AreaItemWrapper;
						if (levelItem != null)
						{
							return String.Format(LEVEL_MEMBERS_SET_BLANK(useAllMembers), levelItem.UniqueName);
						}
					}
				}


				var calcMemberItem = item as CalculatedMember_AreaItemWrapper;
				if (calcMemberItem != null)
				{
					var calculatedMemberInfo = GetCalculatedMember(parameters, calcMemberItem.Name);
					if (calculatedMemberInfo != null)
					{
						return calculatedMemberInfo.Name;
					}
				}

				var calcNamedSetItem = item as CalculatedNamedSet_AreaItemWrapper;
				if (calcNamedSetItem != null)
				{
					var calcNamedSetInfo = GetCalculatedNamedSet(parameters, calcNamedSetItem.Name);
					if (calcNamedSetInfo != null)
					{
						return calcNamedSetInfo.Name;
					}
				}

				var namedSetItem = item as NamedSet_AreaItemWrapper;
				if (namedSetItem != null)
				{
					return OlapHelper.ConvertToQueryStyle(namedSetItem.Name);
				}

				var measureItem = item as Measure_AreaItemWrapper;
				if (measureItem != null)
				{
					return measureItem.UniqueName;
				}


				var kpiItem = item as Kpi_AreaItemWrapper;
				if (kpiItem != null)
				{
					if (kpiItem.Type == KpiControlType.Goal &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiGoal))
					{
						return kpiItem.Custom_KpiGoal;
					}

					if (kpiItem.Type == KpiControlType.Value &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiValue))
					{
						return kpiItem.Custom_KpiValue;
					}

					if (kpiItem.Type == KpiControlType.Status &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiStatus))
					{
						return kpiItem.Custom_KpiStatus;
					}

					if (kpiItem.Type == KpiControlType.Trend &&
						!String.IsNullOrEmpty(kpiItem.Custom_KpiTrend))
					{
						return kpiItem.Custom_KpiTrend;
					}
				}


				var valuesItem = item as Values_AreaItemWrapper;
				if (valuesItem != null)
				{
					result = string.Empty;

					// Unlike GetImportanceMeasures, this list also takes the Status and Trend KPI
					// parts; data items that resolve to no name are skipped.
					foreach (var wrapper in parameters.AreaWrappersData)
					{
						var tmpMeasureName = String.Empty;

						// Стандартная MEASURE с источника
						var unwrappedMeasure = wrapper as Measure_AreaItemWrapper;
						if (unwrappedMeasure != null)
						{
							tmpMeasureName = unwrappedMeasure.UniqueName;
						}

						var unwrappedCalcMember = wrapper as CalculatedMember_AreaItemWrapper;
						if (unwrappedCalcMember != null)
						{
							CalculationInfoBase calculatedMeasureInfo = GetCalculatedMember(parameters, unwrappedCalcMember.Name);
							if (calculatedMeasureInfo != null)
							{
								tmpMeasureName = calculatedMeasureInfo.Name;
							}
						}

						var unwrappedKpi = wrapper as Kpi_AreaItemWrapper;

						if (unwrappedKpi != null)
						{
							if (unwrappedKpi.Type == KpiControlType.Goal &&
								!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiGoal))
							{
								tmpMeasureName = unwrappedKpi.Custom_KpiGoal;
							}

							if (unwrappedKpi.Type == KpiControlType.Value &&
								!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiValue))
							{
								tmpMeasureName = unwrappedKpi.Custom_KpiValue;
							}

							if (unwrappedKpi.Type == KpiControlType.Status &&
								!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiStatus))
							{
								tmpMeasureName = unwrappedKpi.Custom_KpiStatus;
							}

							if (unwrappedKpi.Type == KpiControlType.Trend &&
								!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiTrend))
							{
								tmpMeasureName = unwrappedKpi.Custom_KpiTrend;
							}
						}

						if (!String.IsNullOrEmpty(tmpMeasureName))
						{
							if (!String.IsNullOrEmpty(result))
							{
								result += ", ";
							}

							result += tmpMeasureName;
						}
					}
				}


				if (!String.IsNullOrEmpty(result))
				{
					result = "{" + result + "}";
				}

				return result;
			}

			/// <summary>
			/// Сформировать Set-блок для AreaItemWrapper
			/// </summary>
			/// <param name="item">AreaItemWrapper</param>
			private static string BuildItemSet(QueryBuilderParameters parameters, AreaItemWrapper item)
			{
				// No setting is given, so unfiltered hierarchies and levels use .Members even when
				// the designer asks for all members.
				return BuildItemSet_UseSetting(parameters, item, null);
			}

			/// <summary>
			/// Сформировать Top 
			/// </summary>
			/// <param name="filteredItem">Filtered_AreaItemWrapper</param>
			/// <param name="set">Set для использования</param>
			private static string BuildFilterItemTop(Filtered_AreaItemWrapper filteredItem, string set)
			{
				// An empty set is returned unchanged, since there is nothing to rank.
				if (String.IsNullOrEmpty(set))
				{
					// нет выражения, нечего обрабатывать
					return set;
				}

				string topMdx = string.Empty;
				// Direction and target pick the function: Top or Bottom, with Count, Percent or
				// Sum. An unmatched combination leaves topMdx empty, and the set is returned
				// without ranking.
				switch (filteredItem.CompositeFilter.Filter.TopFilter.FilterType)
				{
					case TopFilterTypes.Top:
						{
							var filterTarget = filteredItem.CompositeFilter.Filter.TopFilter.FilterTarget;
							switch (filterTarget)
							{
								case TopFilterTargetTypes.Items:
									topMdx = "TopCount";
									break;
								case TopFilterTargetTypes.Percent:
									topMdx = "TopPercent";
									break;
								case TopFilterTargetTypes.Sum:
									topMdx = "TopSum";
									break;
							}

							break;
						}
					case TopFilterTypes.Bottom:
						{
							switch (filteredItem.CompositeFilter.Filter.TopFilter.FilterTarget)
							{
								case TopFilterTargetTypes.Items:
									topMdx = "BottomCount";
									break;
								case TopFilterTargetTypes.Percent:
									topMdx = "BottomPercent";
									break;
								case TopFilterTargetTypes.Sum:
									topMdx = "BottomSum";
									break;
							}

							break;
						}
				}

				if (!String.IsNullOrEmpty(topMdx))
				{
					// Formatting runs twice: the first pass inserts the function name and turns
					// the doubled braces into {0}, {1}, {2} for the second. Example: Top by Items,
					// Count 10, measure [Measures].[Qty] gives TopCount(set, 10, [Measures].[Qty])
					// preceded by a space.
					const string TOP_CONDITION_TEMPLATE = " {0}({{0}}, {{1}}, {{2}})";

					var temp = String.Format(TOP_CONDITION_TEMPLATE, topMdx);
					set = String.Format(temp, set, filteredItem.CompositeFilter.Filter.TopFilter.Count.ToString(CultureInfo.InvariantCulture), filteredItem.CompositeFilter.Filter.TopFilter.MeasureUniqueName);
				}

				return set;
			}

			/// <summary>
			/// Сформировать значение фильтра
			/// </summary>
			/// <param name="valueFilter">Значение фильтра</param>
			private static string BuildFilterItemValue(Value_FilterWrapper valueFilter)
			{
				// Builds a boolean condition comparing a measure with one or two numbers, for use
				// inside Filter. Numbers use the invariant culture, so the decimal separator is a
				// dot. Example: Greater, Num1 100, on [Measures].[Qty] gives ([Measures].[Qty] >
				// 100) preceded by a space; an unmatched type gives an empty string.
				var result = String.Empty;

				var cond = String.Empty;
				switch (valueFilter.FilterType)
				{
					case ValueFilterTypes.Equal:
						cond = "=";
						break;
					case ValueFilterTypes.NotEqual:
						cond = "<>";
						break;
					case ValueFilterTypes.Less:
						cond = "<";
						break;
					case ValueFilterTypes.LessOrEqual:
						cond = "<=";
						break;
					case ValueFilterTypes.Greater:
						cond = ">";
						break;
					case ValueFilterTypes.GreaterOrEqual:
						cond = ">=";
						break;
				}

				if (!String.IsNullOrEmpty(cond))
				{
					var conditionTemplate = " ({0} " + cond + " {1})";
					result = String.Format(conditionTemplate, valueFilter.MeasureUniqueName, valueFilter.Num1.ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					// The range types use both bounds. Example: Between 10 and 20 gives
					// ([Measures].[Qty] >= 10 AND [Measures].[Qty] <= 20), while the NotBetween
					// forms join the two tests with OR.
					if (valueFilter.FilterType == ValueFilterTypes.Between ||
						valueFilter.FilterType == ValueFilterTypes.BetweenNotIncluding ||
						valueFilter.FilterType == ValueFilterTypes.NotBetween ||
						valueFilter.FilterType == ValueFilterTypes.NotBetweenNotIncluding)
					{
						string condFormat = " ({0} >= {1} AND {0} <= {2})";

						if (valueFilter.FilterType == ValueFilterTypes.BetweenNotIncluding)
						{
							condFormat = " ({0} > {1} AND {0} < {2})";
						}

						if (valueFilter.FilterType == ValueFilterTypes.NotBetween)
						{
							condFormat = " ({0} <= {1} OR {0} >= {2})";
						}

						if (valueFilter.FilterType == ValueFilterTypes.NotBetweenNotIncluding)
						{
							condFormat = " ({0} < {1} OR {0} > {2})";
						}

						result = String.Format(condFormat, valueFilter.MeasureUniqueName, valueFilter.Num1.ToString(CultureInfo.InvariantCulture), valueFilter.Num2.ToString(CultureInfo.InvariantCulture));
					}
				}

				return result;
			}

			/// <summary>
			/// Экранировать двойные кавычки для строкового литерала MDX
			/// </summary>
			private static string EscapeMdxString(string value)
			{
				// MDX string literals escape a double quote by doubling it, so a"b becomes a""b;
				// null passes through as null.
				return value == null ? null : value.Replace("\"", "\"\"");
			}

			/// <summary>
			/// Сформировать Label фильтра
			/// </summary>
			/// <param name="labelFilter">Label фильтра</param>
			/// <param name="hierarchyUniqueName">Иерархия метаданных</param>
			private static string BuildFilterItemLabel(Label_FilterWrapper labelFilter, string hierarchyUniqueName)
			{
				// Builds a condition on a property of the hierarchy's current member, compared as
				// strings. Plain and Contain forms fill {0} hierarchy, {1} property name and {2}
				// text; prefix and suffix forms add the text length for Left or Right; range forms
				// take Text1 and Text2. Only the compared text is escaped, and an unmatched type
				// gives an empty string.
				var result = String.Empty;

				var condValue = String.Empty;
				var condMulti = String.Empty;
				string condRangeFormat = string.Empty;

				if (labelFilter.FilterType == LabelFilterTypes.Equal)
				{
					// Равно заданному
					condValue = "({0}.CurrentMember.Properties(\"{1}\") = \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotEqual)
				{
					// Не равно заданному
					condValue = "({0}.CurrentMember.Properties(\"{1}\") <> \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.Less)
				{
					// Меньше заданного
					condValue = "({0}.CurrentMember.Properties(\"{1}\") < \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.LessOrEqual)
				{
					// Меньше или равно заданному
					condValue = "({0}.CurrentMember.Properties(\"{1}\") <= \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.Greater)
				{
					// Больше заданного
					condValue = "({0}.CurrentMember.Properties(\"{1}\") > \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.GreaterOrEqual)
				{
					// Больше или равно заданному
					condValue = "({0}.CurrentMember.Properties(\"{1}\") >= \"{2}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.BeginWith)
				{
					// начинается
					condMulti = "(Left({0}.CurrentMember.Properties(\"{1}\"), {2}) = \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotBeginWith)
				{
					condMulti = "(Left({0}.CurrentMember.Properties(\"{1}\"), {2}) <> \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.EndWith)
				{
					// оканчивается
					condMulti = "(Right({0}.CurrentMember.Properties(\"{1}\"), {2}) = \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotEndWith)
				{
					// не оканчивается
					condMulti = "(Right({0}.CurrentMember.Properties(\"{1}\"), {2}) <> \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.Contain)
				{
					// содержит
					condValue = "(InStr(1, {0}.CurrentMember.Properties(\"{1}\"), \"{2}\") > 0)";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotContain)
				{
					// не содержит
					condValue = "(InStr(1, {0}.CurrentMember.Properties(\"{1}\"), \"{2}\") = 0)";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.Between)
				{
					// между
					condRangeFormat = "({0}.CurrentMember.Properties(\"{1}\") >= \"{2}\") AND ({0}.CurrentMember.Properties(\"{1}\") <= \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.BetweenNotIncluding)
				{
					// между не включая
					condRangeFormat = "({0}.CurrentMember.Properties(\"{1}\") > \"{2}\") AND ({0}.CurrentMember.Properties(\"{1}\") < \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotBetween)
				{
					// не между
					condRangeFormat = "({0}.CurrentMember.Properties(\"{1}\") <= \"{2}\") OR ({0}.CurrentMember.Properties(\"{1}\") >= \"{3}\")";
				}
				else if (labelFilter.FilterType == LabelFilterTypes.NotBetweenNotIncluding)
				{
					// не между не включая
					condRangeFormat = "({0}.CurrentMember.Properties(\"{1}\") < \"{2}\") OR ({0}.CurrentMember.Properties(\"{1}\") > \"{3}\")";
				}

				if (!String.IsNullOrEmpty(condValue))
				{
					result = string.Format(condValue, hierarchyUniqueName, labelFilter.LevelPropertyName, EscapeMdxString(labelFilter.Text1));
				}

				if (!String.IsNullOrEmpty(condMulti))
				{
					// The length comes from the unescaped Text1, so it matches the number of
					// characters compared. Example: BeginWith Ab on property Name gives
					// (Left([H].CurrentMember.Properties("Name"), 2) = "Ab").
					result = string.Format(condMulti, hierarchyUniqueName, labelFilter.LevelPropertyName, labelFilter.Text1.Length.ToString(CultureInfo.InvariantCulture), EscapeMdxString(labelFilter.Text1));
				}

				if (!String.IsNullOrEmpty(condRangeFormat))
				{
					result = string.Format(condRangeFormat, hierarchyUniqueName, labelFilter.LevelPropertyName, EscapeMdxString(labelFilter.Text1), EscapeMdxString(labelFilter.Text2));
				}

				return result;
			}

			/// <summary>
			/// Сформировать логическое условие
			/// </summary>
			/// <param name="hierarchyUniqueName">Иерархия метаданных</param>
			/// <param name="operation">LogicalOperation_FilterWrapper</param>
			private static string BuildLogicalOperation(string hierarchyUniqueName, LogicalOperation_FilterWrapper operation)
			{
				// Combines child filters into one parenthesised condition and recurses into nested
				// operations. Example: And over a value filter and a label filter gives ( (value)
				// AND (label)), since each value condition keeps its leading space.
				string bool_op = string.Empty;
				switch (operation.Operation)
				{
					case OperationTypes.And:
						bool_op = "AND";
						break;
					case OperationTypes.Or:
						bool_op = "OR";
						break;
				}

				// Filter kinds other than value, label and logical operation add nothing.
				var conditionItems = new List<string>();
				// Пройтись по всем значениям/меткам и сформировать условия
				foreach (var item in operation.Filters)
				{
					if (item is Value_FilterWrapper)
					{
						var valueFilter = item as Value_FilterWrapper;
						conditionItems.Add(BuildFilterItemValue(valueFilter));
					}
					else if (item is Label_FilterWrapper)
					{
						var labelFilter = item as Label_FilterWrapper;
						conditionItems.Add(BuildFilterItemLabel(labelFilter, hierarchyUniqueName));
					}
					else if (item is LogicalOperation_FilterWrapper)
					{
						var logicOperation = item as LogicalOperation_FilterWrapper;
						// Рекурсия для AND/OR
						conditionItems.Add(BuildLogicalOperation(hierarchyUniqueName, logicOperation));
					}
				}

				// Объединить выражения условия с AND/OR
				var result = string.Format("({0})", String.Join(string.Format(" {0} ", bool_op), conditionItems));
				return result;
			}

			private static List<string> BuildLevelFilter()
			{
				var filterSetList = new List<String>();

				return filterSetList;
			}

			private static List<String> BuildFilterSubCubes(QueryBuilderParameters parameters, IEnumerable<AreaItemWrapper> area)
			{
				// Produces the subselect sets for filtered axis items in the order BuildQuery
				// nests them, so the first entry becomes the outermost subselect. An item with
				// level filters adds its base set and one set per level filter. An item with only
				// a single active filter adds one filtered set, and other items add nothing.
				var result = new List<String>();

				if (area == null)
				{
					// Нечего
					return result;
				}

				foreach (var wrapper in area)
				{
					var filteredWrapper = wrapper as Filtered_AreaItemWrapper;

					if (filteredWrapper != null)
					{

						var compositeFilter = filteredWrapper.CompositeFilter;
						if (compositeFilter.Filters.Count > 0)
						{
							// Level filters are applied by ascending level number, with the entry
							// that has no Level first; if several have none, only the last one
							// seen is kept.
							LevelFilter_FilterWrapper levelWithoutIndex = null;
							var levelFilters = new List<LevelFilter_FilterWrapper>();

							foreach (var levelFilter in compositeFilter.Filters)
							{
								if (levelFilter.Level == null)
									levelWithoutIndex = levelFilter;
								else
									levelFilters.Add(levelFilter);
							}
							levelFilters = levelFilters.OrderBy(wrapper1 => wrapper1.Level.LevelNumber).ToList();
							if (levelWithoutIndex != null)
								levelFilters.Insert(0, levelWithoutIndex);

							// The base set, FilterSet or all members, goes in before the level
							// filters.
							var set = BuildItemSet(parameters, wrapper);

							result.Add(set);

							foreach (var levelFilter in levelFilters)
							{
								foreach (var levelFilterWrapper in levelFilter.Filters)
								{
									// Это TOP
									if (levelFilterWrapper is Top_FilterWrapper)
									{
										var topFilter = levelFilterWrapper as Top_FilterWrapper;
										string temp = "";
										if (topFilter.FilterType == TopFilterTypes.Top)
										{
											if (topFilter.FilterTarget == TopFilterTargetTypes.Items)
												temp = "TopCount";
											else if (topFilter.FilterTarget == TopFilterTargetTypes.Percent)
												temp = "TopPercent";
											else if (topFilter.FilterTarget == TopFilterTargetTypes.Sum)
												temp = "TopSum";
										}
										else if (topFilter.FilterType == TopFilterTypes.Bottom)
										{
											if (topFilter.FilterTarget == TopFilterTargetTypes.Items)
												temp = "BottomCount";
											else if (topFilter.FilterTarget == TopFilterTargetTypes.Percent)
												temp = "BottomPercent";
											else if (topFilter.FilterTarget == TopFilterTargetTypes.Sum)
												temp = "BottomSum";
										}

										if (levelFilter.Level == null)
										{
											// A top filter without a level ranks the leaf members
											// reached from each member of the first level.
											var leavesMember =
												String.Format(
													"Generate({0}.Levels(0).Members, Descendants( {0},,LEAVES))",
													filteredWrapper.GetHierarchyUniqueName());
											var filterSet = String.Format("{0}({1}, {2}, {3})", temp, leavesMember, topFilter.Count, topFilter.MeasureUniqueName);
											result.Add(filterSet);
										}
										else
										{
											// At level 0 the ranking runs once over that level's
											// non-empty members. Deeper levels rank each parent's
											// children separately, with Generate walking the
											// parent level. Example: level 2, Count 5, measure [M]
											// gives Generate([H].Levels(1).Members,
											// TopCount(Filter([H].CurrentMember.Children, Not
											// IsEmpty([M])), 5, [M])).
											string currentMemberString = "";
											if (levelFilter.Level.LevelNumber == 0)
												currentMemberString = String.Format("{0}.Members", levelFilter.Level.UniqueName);
											else
												currentMemberString = String.Format("{0}.CurrentMember.Children", filteredWrapper.GetHierarchyUniqueName());
											string filter = String.Format("Filter({0}, Not IsEmpty({1}))", currentMemberString, topFilter.MeasureUniqueName);
											string cond = String.Format("{0}({1}, {2}, {3})", temp, filter, topFilter.Count, topFilter.MeasureUniqueName);
											string generate = "";
											if (levelFilter.Level.LevelNumber == 0)
												generate = cond;	//Не строим дерево от нескольких уровней
											else
												generate = String.Format("Generate({0}.Levels({1}).Members, {2})", filteredWrapper.GetHierarchyUniqueName(), levelFilter.Level.LevelNumber - 1, cond);
											result.Add(generate);
										}
									}
									else
										//Это логическое выражение operation
										if (levelFilterWrapper is LogicalOperation_FilterWrapper)
										{
											LogicalOperation_FilterWrapper filter =
												levelFilterWrapper as LogicalOperation_FilterWrapper;

											string currentMemberString;
											// A logical filter tests every member of the
											// hierarchy, or of the filter's level, against the
											// combined condition.
											if (levelFilter.Level == null)
												currentMemberString = String.Format("{0}.Members", filteredWrapper.GetHierarchyUniqueName());
											else
												currentMemberString = String.Format("{0}.Levels({1}).Members", filteredWrapper.GetHierarchyUniqueName(), levelFilter.Level.LevelNumber);

											string operationCondition = BuildLogicalOperation(filteredWrapper.GetHierarchyUniqueName(), filter);

											if (operationCondition != string.Empty)
											{
												result.Add(String.Format(" Filter({0}, {1})", currentMemberString, operationCondition));
											}
										}
								}
							}
							// Reversing puts the base set last, so it becomes the innermost
							// subselect and is applied to the cube first, with level filters
							// outside it in descending level order. The reversal covers the whole
							// list gathered so far, including entries of earlier items.
							result.Reverse();
						}
						else if (compositeFilter.Filter.IsUsed)
						{
							var set = BuildItemSet(parameters, wrapper);

							// выражение для используемого фильтра
							var unionExp = String.Empty;

							// Only the filter family marked current is applied: its condition
							// wraps the item's set in Filter, or in ranking for the top family.
							switch (compositeFilter.Filter.CurrentFilter)
							{
								case FilterFamilyTypes.TopFilter:
									unionExp = BuildFilterItemTop(filteredWrapper, set);
									break;
								case FilterFamilyTypes.ValueFilter:
									unionExp = String.Format(" Filter({0}, {1})", set, BuildFilterItemValue(compositeFilter.Filter.ValueFilter));
									break;
								case FilterFamilyTypes.LabelFilter:
									unionExp = String.Format(" Filter({0}, {1})", set, BuildFilterItemLabel(compositeFilter.Filter.LabelFilter, filteredWrapper.GetHierarchyUniqueName()));
									break;
							}
							if (!String.IsNullOrEmpty(unionExp))
							{
								result.Add(unionExp);
							}
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Проверяет наличие иерархии среди элементов таблицы
			/// </summary>
			private static bool FindDuplicateHierarchy(IEnumerable<AreaItemWrapper> tableItems, string uniqueHier)
			{
				// Reports whether an axis item already covers the hierarchy. Hierarchy and level
				// items compare names ignoring case, while a named set matches when its expression
				// text contains the name, case-sensitively. The first hit stops the scan.
				bool result = false;

				foreach (var item in tableItems)
				{
					var hierItem = item as Hierarchy_AreaItemWrapper;
					var lvlItem = item as Level_AreaItemWrapper;
					var nSetItem = item as NamedSet_AreaItemWrapper;

					if (hierItem != null && String.Compare(hierItem.UniqueName, uniqueHier, StringComparison.InvariantCultureIgnoreCase) == 0)
						result = true;

					if (lvlItem != null && String.Compare(lvlItem.HierarchyUniqueName, uniqueHier, StringComparison.InvariantCultureIgnoreCase) == 0)
						result = true;

					if (nSetItem != null && !String.IsNullOrEmpty(nSetItem.Expression) && nSetItem.Expression.Contains(uniqueHier))
						result = true;

					if (result)
					{
						break;
					}
				}

				return result;
			}

			/// <summary>
			/// Формирует список из используемых мер
			/// </summary>
			private static string GetImportanceMeasures(IEnumerable<AreaItemWrapper> dataAreaWrappers)
			{
				// Builds a braced, comma-separated list of the data area's measure names and KPI
				// Goal or Value expressions; items that give no name add neither text nor a comma.
				var result = String.Empty;

				foreach (var wrapper in dataAreaWrappers)
				{
					var tmpMeasureName = String.Empty;
					var unwrappedMeasure = wrapper as Measure_AreaItemWrapper;
					if (unwrappedMeasure != null)
					{
						tmpMeasureName = unwrappedMeasure.UniqueName;
					}

					var unwrappedKpi = wrapper as Kpi_AreaItemWrapper;

					if (unwrappedKpi != null)
					{
						if (unwrappedKpi.Type == KpiControlType.Goal &&
							!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiGoal))
						{
							tmpMeasureName = unwrappedKpi.Custom_KpiGoal;
						}

						if (unwrappedKpi.Type == KpiControlType.Value &&
							!String.IsNullOrEmpty(unwrappedKpi.Custom_KpiValue))
						{
							tmpMeasureName = unwrappedKpi.Custom_KpiValue;
						}
					}

					if (!String.IsNullOrEmpty(result) && !String.IsNullOrEmpty(tmpMeasureName))
					{
						result += ", ";
					}

					result += tmpMeasureName;
				}

				if (!String.IsNullOrEmpty(result))
				{
					result = String.Format("{{{0}}}", result);
				}

				return result;
			}

			/// <summary>
			/// Метод с логикой построения MDX
			/// </summary>
			/// <param name="parameters">QueryBuilderParameters</param>
			/// <param name="queryTransform">QueryTransform</param>
			/// <param name="queryBuilderKind">Тип нужного MDX</param>
			public static String BuildQuery(QueryBuilderParameters parameters, QueryTransform queryTransform, QueryBuilderKind queryBuilderKind)
			{
				GetImportanceMeasures(parameters.AreaWrappersData);

				// Totals over a subset are added only when custom calculations are on and the
				// subset keeps more than two items; two places are then taken from the subset
				// count. Example: SubsetCount 10 gives SUBSET(axis, 0, 8).
				var needAddTruncHierWithSubset = parameters.MdxDesignerSetting.GenerateCustomCalculated && parameters.MdxDesignerSetting.SubsetCount > 2;

				//Для избежания дублей круч выражений
				parameters.CalculatedNamedSets.RemoveAll(t => t.Name.StartsWith("[!SET_SUBSET_FILTER"));
				// Removes helper entries added by an earlier call on the same parameters, since
				// the lists are edited below. Member names carry their hierarchy as a prefix, so
				// they are matched with Contains rather than StartsWith.
				parameters.CalculatedMembers.RemoveAll(t => t.Name.Contains("[!MEMBER_SUBSET_FILTER"));

				// Column axis text comes from the builder that matches the kind; an unknown kind
				// leaves it empty.
				string columnMdx = string.Empty;
                if (queryBuilderKind == QueryBuilderKind.Default)
				{
					columnMdx = BuildAreaSet(parameters, parameters.AreaWrappersColumns);
				}
				else if (queryBuilderKind == QueryBuilderKind.Nested)
				{
					columnMdx = BuildAreaSetNested(parameters, queryTransform, parameters.AreaWrappersColumns);
				}
                else if (queryBuilderKind == QueryBuilderKind.Excel)
                {
                    columnMdx = BuildAreaSetExcel(parameters, queryTransform, parameters.AreaWrappersColumns);
                }

				//DEF
				if (!String.IsNullOrEmpty(columnMdx))
				{
					var firstLevelInColumn = string.Empty;
					// SUBSET keeps the first items of the axis set, counting from position 0.
					if (parameters.MdxDesignerSetting.SubsetCount > 0)
					{
						var itemsCount = parameters.MdxDesignerSetting.SubsetCount;
						if (needAddTruncHierWithSubset)
							itemsCount -= 2;
						columnMdx = String.Format("SUBSET({0}, {1}, {2})", columnMdx, 0, itemsCount);

						// When the total step applies to a single level item on columns, the
						// truncated set becomes named set [!SET_SUBSET_FILTER_COLS!], and a member
						// of the level's hierarchy aggregates it. The axis then becomes a named
						// set of both, showing the kept items plus their total.
						if (parameters.MdxDesignerSetting.GenerateCustomCalculated && parameters.AreaWrappersColumns.Count == 1)
						{
							var lvlItem = parameters.AreaWrappersColumns[0] as Level_AreaItemWrapper;
							if (lvlItem != null)
							{
								firstLevelInColumn = lvlItem.HierarchyUniqueName;

								if (firstLevelInColumn != string.Empty)
								{
									if (needAddTruncHierWithSubset)
									{
										var calcNSetInfo = new CalculatedNamedSetInfo()
										{
											Name = "[!SET_SUBSET_FILTER_COLS!]",
											Expression = columnMdx
										};
										parameters.CalculatedNamedSets.Add(calcNSetInfo);

										var calcMemberInfo = new CalcMemberInfo()
										{
											Name = firstLevelInColumn + ".[!MEMBER_SUBSET_FILTER_TOTAL_COLS!]",
											Expression = "Aggregate([!SET_SUBSET_FILTER_COLS!])"
										};
										parameters.CalculatedMembers.Add(calcMemberInfo);

										calcNSetInfo = new CalculatedNamedSetInfo()
										{
											Name = "[!SET_SUBSET_FILTER_TOTAL_COLS!]",
											Expression = "[!SET_SUBSET_FILTER_COLS!], " + firstLevelInColumn + ".[!MEMBER_SUBSET_FILTER_TOTAL_COLS!]"
										};
										parameters.CalculatedNamedSets.Add(calcNSetInfo);

										columnMdx = String.Format("{0}", calcNSetInfo.Name);
									}
								}
							}
						}

					}


					// HIERARCHIZE restores hierarchy order after SUBSET and named-set wrapping.
					// With UseVisualTotals on and a single column item, VISUALTOTALS recomputes
					// totals from the visible members and captions them with the localized
					// pattern.
					columnMdx = String.Format("HIERARCHIZE({0})", columnMdx);
					if (parameters.MdxDesignerSetting.UseVisualTotals && parameters.AreaWrappersColumns.Count == 1)
					{
						columnMdx = String.Format("VISUALTOTALS({0}, '* - {1}')", columnMdx, Localization.VisualTotal);
					}
				}

				// Строки
				var rowMdx = string.Empty;

                if (queryBuilderKind == QueryBuilderKind.Default)
				{
					rowMdx = BuildAreaSet(parameters, parameters.AreaWrappersRows);
				}
				else if (queryBuilderKind == QueryBuilderKind.Nested)
				{
					rowMdx = BuildAreaSetNested(parameters, queryTransform, parameters.AreaWrappersRows);
				}
                else if (queryBuilderKind == QueryBuilderKind.Excel)
                {
                    rowMdx = BuildAreaSetExcel(parameters, queryTransform, parameters.AreaWrappersRows);
                }

				//ROW
				if (!String.IsNullOrEmpty(rowMdx))
				{
					// Rows go through the same subset and total steps as columns, using ROWS
					// names.
					var firstLevelInRow = string.Empty;
					if (parameters.MdxDesignerSetting.SubsetCount > 0)
					{
						var itemsCount = parameters.MdxDesignerSetting.SubsetCount;
						if (needAddTruncHierWithSubset)
							itemsCount -= 2;

						rowMdx = String.Format("SUBSET({0}, {1}, {2})", rowMdx, 0, itemsCount);

						if (parameters.MdxDesignerSetting.GenerateCustomCalculated && parameters.AreaWrappersRows.Count == 1)
						{
							var lvlItem = parameters.AreaWrappersRows[0] as Level_AreaItemWrapper;
							if (lvlItem != null)
							{
								firstLevelInRow = lvlItem.HierarchyUniqueName;

								if (firstLevelInRow != string.Empty)
								{
									if (needAddTruncHierWithSubset)
									{
										var calcNSetInfo = new CalculatedNamedSetInfo()
										{
											Name = "[!SET_SUBSET_FILTER_ROWS!]",
											Expression = rowMdx
										};
										parameters.CalculatedNamedSets.Add(calcNSetInfo);

										var calcMemberInfo = new CalcMemberInfo()
										{
											Name = firstLevelInRow + ".[!MEMBER_SUBSET_FILTER_TOTAL_ROWS!]",
											Expression = "Aggregate([!SET_SUBSET_FILTER_ROWS!])"
										};
										parameters.CalculatedMembers.Add(calcMemberInfo);

										calcNSetInfo = new CalculatedNamedSetInfo()
										{
											Name = "[!SET_SUBSET_FILTER_TOTAL_ROWS!]",
											Expression = "[!SET_SUBSET_FILTER_ROWS!], " + firstLevelInRow + ".[!MEMBER_SUBSET_FILTER_TOTAL_ROWS!]"
										};
										parameters.CalculatedNamedSets.Add(calcNSetInfo);

										rowMdx = String.Format("{0}", calcNSetInfo.Name);
									}
								}
							}
						}
					}


					rowMdx = String.Format("HIERARCHIZE({0})", rowMdx);
					// Unlike columns, rows get VISUALTOTALS only when the single row item is a
					// hierarchy, or a level recorded above, which happens when SubsetCount is
					// positive and custom calculations are on.
					if (parameters.MdxDesignerSetting.UseVisualTotals && parameters.AreaWrappersRows.Count == 1)
					{
						var hierWrap = parameters.AreaWrappersRows[0] as Hierarchy_AreaItemWrapper;
						if (hierWrap != null)
						{
							firstLevelInRow = hierWrap.UniqueName;
						}

						if (firstLevelInRow != string.Empty)
						{
							rowMdx = String.Format("VISUALTOTALS({0}, '* - {1}')", rowMdx, Localization.VisualTotal);
						}
					}
				}

				#region First query

				var listExp = new List<String>();
				var filterItemsList = new List<String>();
				var sqlString = String.Empty;
				var where = String.Empty;
				var fromCaluse = String.Empty;
				var axesMdx = String.Empty;
				var setItem = String.Empty;

				// Row and column items together, used to detect a Values item and hierarchies
				// already placed on an axis.
				var tableItems = parameters.AreaWrappersRows.Concat(parameters.AreaWrappersColumns).ToList();
				var hasValuesItem = tableItems.OfType<Values_AreaItemWrapper>().Any();

				// A single data item, with no Values item on an axis, is placed directly: it
				// becomes the column axis when there is none, otherwise it joins the WHERE slicer.
				if (parameters.AreaWrappersData.Count == 1 && !hasValuesItem)
				{
					setItem = BuildItemSet(parameters, parameters.AreaWrappersData[0]);
					if (!String.IsNullOrEmpty(setItem))
					{
						if (String.IsNullOrEmpty(columnMdx))
						{
							columnMdx = "{" + setItem + "}";
						}
						else
						{
							listExp.Add(setItem);
						}
					}
				}

				// Axis template: {0} is the set and {1} the axis number, 0 for columns and 1 for
				// rows. Each axis also requests the listed member properties, and NON EMPTY is
				// prefixed when the matching hide-empty setting is on.
				const string AXIS_TEMPLATE = "{0} DIMENSION PROPERTIES PARENT_UNIQUE_NAME, HIERARCHY_UNIQUE_NAME, CUSTOM_ROLLUP, UNARY_OPERATOR, KEY0 ON {1}";
				const string NON_EMPTY_AXIS_TEMPLATE = "NON EMPTY " + AXIS_TEMPLATE;

				if (!String.IsNullOrEmpty(rowMdx))
				{
					// Axis 1 requires axis 0, so rows without columns get the empty set {} on
					// columns.
					if (String.IsNullOrEmpty(columnMdx))
					{
						columnMdx = "{}";
					}

					axesMdx = String.Format(parameters.MdxDesignerSetting.HideEmptyColumns ? NON_EMPTY_AXIS_TEMPLATE : AXIS_TEMPLATE, columnMdx, 0);
					axesMdx += ", \r\n";
					axesMdx += String.Format(parameters.MdxDesignerSetting.HideEmptyRows ? NON_EMPTY_AXIS_TEMPLATE : AXIS_TEMPLATE, rowMdx, 1);
				}
				else if (!String.IsNullOrEmpty(columnMdx))
				{
					axesMdx = String.Format(parameters.MdxDesignerSetting.HideEmptyColumns ? NON_EMPTY_AXIS_TEMPLATE : AXIS_TEMPLATE, columnMdx, 0);
				}

				// Фильтры
				foreach (var wrapper in parameters.AreaWrappersFilter)
				{
					var hier = wrapper as Hierarchy_AreaItemWrapper;
					var lvl = wrapper as Level_AreaItemWrapper;

					var hierName = String.Empty;

					if (hier != null)
					{
						hierName = hier.UniqueName;
					}
					else if (lvl != null)
					{
						hierName = lvl.HierarchyUniqueName;
					}

					var isDup = FindDuplicateHierarchy(tableItems, hierName);

					setItem = BuildItemSet(parameters, wrapper);
					if (!String.IsNullOrEmpty(setItem))
					{
						var filteredWrapper = wrapper as Filtered_AreaItemWrapper;
						if (ShouldUseFilter(filteredWrapper))
						{
							filterItemsList.Add(setItem);

							// ShouldUseFilter returned true only for a non-null filtered item, so
							// filteredWrapper is non-null here.
							var isSingleSelection = MemberChoiceSettings.IsSingleSelection(filteredWrapper.CompositeFilter.MembersFilter.SelectedInfo);
							if (!isDup)
							{
								if (isSingleSelection)
								{
									listExp.Add(setItem);
								}
							}
						}
						else if (!isDup)
						{
							listExp.Add(setItem);
						}
					}
				}

				const string AND_DELIMETER = ", ";

				// Slicer entries are joined with commas into WHERE (a, b); an empty list gives no
				// WHERE clause.
				foreach (var item in listExp)
				{
					if (!String.IsNullOrEmpty(where))
					{
						where += AND_DELIMETER;
					}

					where += item;
				}
				if (!String.IsNullOrEmpty(where))
				{
					where = string.Format("WHERE ({0})", where);
				}

				// Column filters come before row filters, and each entry opens one subselect.
				// Example: entries s1 and s2 over cube [C] give (SELECT {s1} on COLUMNS FROM
				// (SELECT {s2} on COLUMNS FROM [C] WHERE ...)), spread over several lines.
				var subCubes = BuildFilterSubCubes(parameters, parameters.AreaWrappersColumns);
				subCubes.AddRange(BuildFilterSubCubes(parameters, parameters.AreaWrappersRows));

				int cntBracketsToClose = 0;
				foreach (var subCube in subCubes)
				{
					if (cntBracketsToClose > 0) sqlString += Environment.NewLine;
					sqlString += "(SELECT {";
					sqlString += subCube;
					sqlString += "} on COLUMNS";
					sqlString += Environment.NewLine + " FROM ";
					cntBracketsToClose++;
				}

				if (string.IsNullOrEmpty(sqlString))
				{
					sqlString = BuildFromSet(parameters);
				}
				else
				{
					sqlString += BuildFromSet(parameters);

					// When a slicer entry equals a calculated member name, the WHERE is not
					// repeated inside the innermost subselect; it is also left out there when a
					// SubCube text is the source. The outer WHERE is still written below.
					var hasCalculatedMember = false;
					if (parameters.CalculatedMembers != null)
					{
						// Вычисляемые члены - HardFix
						hasCalculatedMember = listExp.Any(s => parameters.CalculatedMembers.Any(info => s.CompareTo(info.Name) == 0));
					}

					var subCubeWhere = hasCalculatedMember ? String.Empty : where;
					if (string.IsNullOrEmpty(parameters.SubCube))
						sqlString += Environment.NewLine + subCubeWhere;
					for (int i = 0; i < cntBracketsToClose; i++)
						sqlString += ")";
				}

				#endregion

				#region Second query

				// Active filter-area sets form one more subselect around everything built so far:
				// (SELECT (f1, f2) on COLUMNS FROM inner).
				if (filterItemsList.Count > 0)
				{
					fromCaluse = "(SELECT (";
					int i = 0;
					foreach (var item in filterItemsList)
					{
						if (i > 0)
							fromCaluse += ", ";
						fromCaluse += item;

						i++;
					}
					fromCaluse += ") on COLUMNS FROM ";
					fromCaluse += sqlString;
					fromCaluse += ")";
				}

				if (String.IsNullOrEmpty(fromCaluse))
				{
					fromCaluse = sqlString;
				}

				#endregion

				#region Third query

				// The WITH block lists calculated members ordered by Order, then named sets in
				// list order, including the helper entries added above. WITH is written once,
				// before the first definition; a member with an empty script becomes NULL, and
				// each named set's expression is wrapped in braces.
				var mdxForExecute = new StringBuilder();

				var index = 0;
				if (parameters.CalculatedMembers != null)
				{
					// Вычисляемые члены
					foreach (var calcMember in parameters.CalculatedMembers.OrderBy(c => c.Order))
					{
						if (!String.IsNullOrEmpty(calcMember.Name))
						{
							var script = calcMember.GetScript();
							var name = OlapHelper.CheckSquareBrackets(calcMember.Name.Trim());

							if (index == 0)
							{
								mdxForExecute.Append("WITH ");
							}

							if (index != 0)
							{
								mdxForExecute.Append(" ");
							}

							mdxForExecute.AppendLine();
							mdxForExecute.AppendFormat("MEMBER {0} AS {1}", name, String.IsNullOrEmpty(script) ? "NULL" : script);

							index++;
						}
					}
				}

				foreach (var namedSet in parameters.CalculatedNamedSets)
				{
					if ((namedSet == null) || String.IsNullOrEmpty(namedSet.Name))
					{
						continue;
					}

					var script = namedSet.Expression;
					var name = OlapHelper.CheckSquareBrackets(namedSet.Name.Trim());

					if (index == 0)
					{
						mdxForExecute.Append("WITH ");
					}

					if (index != 0)
					{
						mdxForExecute.Append(" ");
					}

					mdxForExecute.AppendLine();
					mdxForExecute.AppendFormat("SET {0} AS {1}", name, "{" + script + "}");
					index++;
				}

				// A trailing space and line end separate the WITH block from SELECT; with no
				// definitions nothing is added.
				if (!String.IsNullOrEmpty(mdxForExecute.ToString()))
				{
					mdxForExecute.AppendLine(" ");
				}

				// The query is assembled as WITH, SELECT with axes, FROM the nested source,
				// optional WHERE, and a fixed CELL PROPERTIES list.
				mdxForExecute.AppendLine("SELECT ");

				if (!string.IsNullOrEmpty(axesMdx))
				{
					mdxForExecute.AppendLine(axesMdx + " ");
				}
				mdxForExecute.AppendLine("FROM ");
				mdxForExecute.AppendLine(fromCaluse + " ");
				if (!String.IsNullOrEmpty(where))
				{
					mdxForExecute.AppendLine(where + " ");
				}

				mdxForExecute.AppendLine("CELL PROPERTIES BACK_COLOR, CELL_ORDINAL, FORE_COLOR, FONT_NAME, FONT_SIZE, FONT_FLAGS, FORMAT_STRING, VALUE, FORMATTED_VALUE, UPDATEABLE, ACTION_TYPE");

				var result2 = mdxForExecute.ToString();

				// Without a transform the query is final. For the Nested and Excel kinds the
				// transform was already applied inside the axis builders, so only the default kind
				// runs the evaluator here.
				if (queryTransform == null)
				{
					return result2;
				}

				if (queryBuilderKind == QueryBuilderKind.Default)
				{
					// If the evaluator throws, the exception is discarded and the untransformed
					// query is returned.
					try
					{
						var evaluator = new DefaultQueryTransformEvaluator(queryBuilderKind)
						{
							IncludeCustomCalculationsInDrillDown = parameters.MdxDesignerSetting.IncludeCustomCalculationsInDrillDown
						};
						result2 = evaluator.ApplyTransform(result2, queryTransform, MdxBuilderHelper.GetQueryHierarchiesInfo(parameters));
					}
					catch (Exception)
					{
					}
				}

				return result2;

				#endregion

			}

			private static String GetFilterItem(List<MemberChoiceSettings> filter)
			{
				// Depth-first search in list order for the first member marked Selected_Self; it
				// returns that member's unique name, or an empty string when none is found.
				var result = string.Empty;

				foreach (var info in filter)
				{
					if (info.SelectState == SelectStates.Selected_Self)
					{
						result = info.UniqueName;
						break;
					}

					if (info.Children.Any())
					{
						result = GetFilterItem(info.Children);
						if (!String.IsNullOrEmpty(result))
						{
							break;
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Builds the update template: the SET clause of an UPDATE CUBE statement. Filter members, row and
			/// column hierarchies and the measure form the target tuple. The &lt;%...%&gt; placeholders are not filled here.
			/// </summary>
			public static string BuildUpdateScript(QueryBuilderParameters parameters)
			{
				// Filter items add a fixed member only when exactly one top-level selection exists
				// and a self-selected member is found within it. Row and column items add
				// hierarchy placeholders, and the data area adds the measure; parts are joined by
				// a line break and comma.
				string result = string.Empty;

				//Фильтры
				if (parameters.AreaWrappersFilter != null)
				{
					foreach (var wrapper in parameters.AreaWrappersFilter)
					{
						string sWrapper = string.Empty;
						var areaWrapper = wrapper as Filtered_AreaItemWrapper;
						if (areaWrapper != null)
						{
							var compFilter = areaWrapper.CompositeFilter;

							if (compFilter != null && compFilter.IsUsed)
							{
								if (compFilter.MembersFilter.SelectedInfo.Count == 1)
								{
									sWrapper = GetFilterItem(compFilter.MembersFilter.SelectedInfo);
								}

								if (!String.IsNullOrEmpty(sWrapper))
								{
									if (String.IsNullOrEmpty(result))
									{
										result = sWrapper;
									}
									else
									{
										result += "\r\n ," + sWrapper;
									}
								}
							}
						}
					}
				}

				//Строки, колонки
				if (parameters.AreaWrappersRows != null)
				{
					var tmp = new List<AreaItemWrapper>(parameters.AreaWrappersRows);
					tmp.AddRange(parameters.AreaWrappersColumns);

					foreach (var wrapper in tmp)
					{
						string sWrapper = string.Empty;
						var rowWrapper = wrapper as Hierarchy_AreaItemWrapper;
						if (rowWrapper != null)
						{
							sWrapper = rowWrapper.UniqueName;
						}
						else
						{
							var lvlWrapper = wrapper as Level_AreaItemWrapper;
							if (lvlWrapper != null)
							{
								sWrapper = lvlWrapper.HierarchyUniqueName;
							}
						}

						if (!String.IsNullOrEmpty(sWrapper))
						{
							// Row and column hierarchies become <%name%> placeholders, one for
							// each hierarchy or level item, e.g. <%[Date].[Year]%>.
							sWrapper = String.Format("<%{0}%>", sWrapper);

							if (String.IsNullOrEmpty(result))
							{
								result = sWrapper;
							}
							else
							{
								result += "\r\n ," + sWrapper;
							}
						}
					}
				}

				//Измеряния
				if (parameters.AreaWrappersData != null)
				{
					// A single measure item is named directly, a single non-measure data item adds
					// nothing, and several items give the <%[Measures]%> placeholder.
					var cnt = parameters.AreaWrappersData.Count();
					if (cnt > 0)
					{
						string sMeasures = string.Empty;
						if (cnt == 1)
						{
							var measWrapper = parameters.AreaWrappersData[0] as Measure_AreaItemWrapper;
							if (measWrapper != null)
							{
								sMeasures = measWrapper.UniqueName;
							}
						}
						else
						{
							sMeasures = "<%[Measures]%>";
						}

						if (!String.IsNullOrEmpty(sMeasures))
						{
							if (String.IsNullOrEmpty(result))
							{
								result = sMeasures;
							}
							else
							{
								result += "\r\n ," + sMeasures;
							}
						}
					}
				}

				if (!string.IsNullOrEmpty(result))
				{
					// Allocation keyword from the method and the value type, e.g.
					// USE_WEIGHTED_INCREMENT. Any method other than Equal gives USE_WEIGHTED, and
					// any value type other than Allocation gives INCREMENT.
					var s2 = String.Format("{0}_{1}", parameters.MdxDesignerSetting.WriteBackSetting.MethodAllocation == WritebackMethodAllocationType.Equal ? "USE_EQUAL" : "USE_WEIGHTED", parameters.MdxDesignerSetting.WriteBackSetting.ValueAllocate == WritebackValueAllocationType.Allocation ? "ALLOCATION" : "INCREMENT");
					var s3 = string.Empty;

					// A BY clause is added only for weighted allocation with a non-empty weight
					// expression.
					if (!string.IsNullOrEmpty(parameters.MdxDesignerSetting.WriteBackSetting.WeighExpression) &&
						parameters.MdxDesignerSetting.WriteBackSetting.MethodAllocation == WritebackMethodAllocationType.Weighted)
					{
						s3 = String.Format(" BY {0}", parameters.MdxDesignerSetting.WriteBackSetting.WeighExpression);
					}

					// For example "([Geo].&[DE]\r\n ,<%[Date].[Year]%>\r\n ,[Measures].[Amount]) =
					// <%newValue%> USE_EQUAL_ALLOCATION "; UpdateScriptBuilder puts "UPDATE CUBE [Sales] SET" before it.
					result = String.Format("({0}) = <%newValue%> {1} {2}", result, s2, s3);
				}

				return result;
			}
		}
	}
}
