/*
 * Builds pivot grid cells of type T from a panel pool and decides which existing cells survive
 * between generation passes. CreatePool gives the pool callbacks that raise CellCreated and
 * CellDestroyed. When reusing, the enter step releases reusable busy cells and keeps the rest,
 * keyed by CellRange. GenerateCells returns kept cells for matching ranges and builds the others
 * through GenerateCellImpl, stamping each cell with its range and Generation. The exit step
 * releases kept cells whose CanReuse is still false and advances Generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI;
using garsaNex.UI.Panels.TablePanel;
using garsaNex.Core;
using garsaNex.Core.Extensions;

using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using System.Windows;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Обобщенный базовый класс для генератора ячеек. Содержит в себе операции, 
    /// необходимые для генерации ячеек.
    /// </summary>
    public abstract class CellGeneratorBase<T> : CellGenerator
        where T : PivotGridCellRangeControl, new()
    {
        /// <summary>
        /// Set by CreatePool and cleared by DestroyPool; the methods that use it expect CreatePool
        /// to have run first.
        /// </summary>
        protected CompositePanelUIElementPool<T> _pool;

        public event EventHandler<PivotEditorGridCellEventArgs> CellCreated;

        protected virtual void OnCellCreated(PivotEditorGridCellEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null reference.
            var handler = CellCreated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<PivotEditorGridCellEventArgs> CellDestroyed;

        protected virtual void OnCellDestroyed(PivotEditorGridCellEventArgs e)
        {
            var handler = CellDestroyed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Создает пул ячеек
        /// </summary>
        public override void CreatePool(System.Windows.Controls.Panel panel)
        {
            // CreateElement and DestroyElement serve as the pool's factory and disposal callbacks,
            // so the cell events fire from within pool operations.
            _pool = new CompositePanelUIElementPool<T>(panel,
                id => CreateElement(id),
                element => DestroyElement(element)
            );
        }

        private void DestroyElement( T element )
        {
            OnDestroyElement(element);
        }

        protected virtual void OnDestroyElement(T element)
        {
            OnCellDestroyed(new PivotEditorGridCellEventArgs(element));
        }

        protected virtual T CreateElement(int id)
        {
            // The new() constraint lets the base build cells without knowing the concrete type,
            // and CellCreated is raised before the cell is returned to the pool.
            T cell = new T();
            OnCreateElement(cell);

            return cell;
        }

        protected virtual void OnCreateElement(T element)
        {
            OnCellCreated(new PivotEditorGridCellEventArgs(element));
        }

        /// <summary>
        /// Уничтожает пул ячеек
        /// </summary>
        public override void DestroyPool()
        {
            // Calling this before CreatePool, or twice, throws because _pool is null then.
            _pool.Reset();
            _pool = null;
        }

        public override IDisposable EnterGenerationState(bool reuseCells)
        {
            // The disposable is built from the enter step, bound to reuseCells, and the exit step;
            // the map built on entry is what GenerateCells consults.
            return new DelegateDisposable(
                    () => OnEnterGenerationState(reuseCells),
                    OnExitGenerationState);
        }

        /// <summary>
        /// Переходит в состояние выполнения генерации ячеек. Если <paramref name="reuseCells"/> равен true,
        /// то все созданные ранее ячейки будут по возможности использоваться повторно, в противном случае 
        /// генерируются заново.
        /// </summary>
        protected virtual void OnEnterGenerationState(bool reuseCells)
        {
            if (reuseCells)
            {
                _range2ElementMap = new Dictionary<CellRange, T>();

                // ToList takes a snapshot before any cell is released. For example, busy cell X
                // with CanReuse false at range R1 is kept under R1, while busy cell Y with
                // CanReuse true goes back to the pool; two kept cells with the same range make Add
                // throw.
                foreach (var element in _pool.BusyElements().ToList())
                {
                    var cellRange = CellGenerator.GetGeneratorData(element).CellRange;

                    if (!element.CanReuse)
                    {
                        _range2ElementMap.Add(cellRange, element);
                    }
                    else
                    {
                        _pool.ReleaseElement(element);
                    }
                }
            }
            else
            {
                // Without a map, GenerateCells builds every requested range anew.
                _range2ElementMap = null;
                foreach (var element in _pool.BusyElements().ToList())
                {
                    _pool.ReleaseElement(element);
                }
            }
        }

        protected virtual void OnExitGenerationState()
        {
            if (_range2ElementMap != null)
            {
                // Only cells kept on entry are checked, and the map itself stays until the next
                // enter step.
                foreach (var element in _range2ElementMap.Values.Where(c => !c.CanReuse))
                {
                    _pool.ReleaseElement(element);
                }
            }

            Generation++;
        }

        private Dictionary<CellRange, T> _range2ElementMap;

        protected abstract T GenerateCellImpl(CellRange cellRange);

        /// <summary>
        /// Генерация ячейки.
        /// </summary>
        private T GenerateCell(CellRange cellRange)
        {
            var cell = GenerateCellImpl(cellRange);
            // OnEnterGenerationState later reads this CellGeneratorData to find each busy cell's
            // range, so the range and Generation must be stamped here.
            var generatorData = cell.GetValueOrCreate(CellGenerator.GeneratorDataProperty, () => new CellGeneratorData());
            generatorData.CellRange = cellRange;
            generatorData.Generation = Generation;

            return cell;
        }

        public override IEnumerable<PivotGridCellRangeControl> GenerateCells(ICellRangeProvider cellRangeProvider, int column, int row, int columnSpan, int rowSpan)
        {
            var cellRanges = cellRangeProvider.EnumerateCellRanges(column, row, columnSpan, rowSpan).ToList();
            List<T> result = new List<T>();

            List<CellRange> rangesForGeneration = new List<CellRange>();
            foreach (var cellRange in cellRanges)
            {
                if (_range2ElementMap != null)
                {
                    T element = _range2ElementMap.GetValueOrDefault(cellRange, null);
                    if (element == null)
                    {
                        rangesForGeneration.Add(cellRange);
                    }
                    else
                    {
                        result.Add(element);
                    }
                }
                else
                {
                    rangesForGeneration.Add(cellRange);
                }
            }

            // Kept cells come before generated ones. For example, ranges A, B and C with only B
            // mapped give B, then new cells for A and C.
            result.AddRange(rangesForGeneration.Select(cr => GenerateCell(cr)));

            return result;
        }
    }
}
