using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lanvafen.Olap.Core.Metadata;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// используется для построения иерархической структуры с дешевым сбросом (с вызовом clear() контейнера)
    /// БЕЗ использования виртуализации
    /// </summary>
    /// <typeparam name="T">CLR-тэг базового контейнера</typeparam>
    internal abstract class CubeBrowserItemControlBuilder<T>
        where T : class , new() 
    {
        // добавляет элемент в родительский контейнер
        public abstract void AddItem(T parent, T item);

        // добавляет элемент в корневой контейнер
        public abstract void AddItem(T item);

        // добавляет обработчик, вызываемый при открытии элемента (ленивая инициализация)
        public abstract void InvokeOnOpen(T item, Action action);

        /// <summary>
        /// Removes all children of an item. This is the cheap reset the class relies on.
        /// </summary>
        public abstract void ClearItems(T item);

        /// <summary>
        /// Uses new T() by default. Override it to create a derived container type.
        /// </summary>
        public virtual T CreateItem()
        {
            return new T();
        }

        /// <summary>
        /// Does nothing by default. Override it to set the visible header and icon.
        /// </summary>
        public virtual void InitializeItem(T item, string header, ImageSource icon)
        {
        }

        /// <summary>
        /// инициализация объекта базового класса инфы, для навигации по дереву при поиске
        /// </summary>
        public virtual void InitializeInfoBase(T item, InfoBase infoBase)
        {
        }
    }

    /// <summary>
    /// принимает treeViewItem, формирует дерево из tree view items
    /// </summary>
    internal class TreeViewItemCubeBrowserBuilder : CubeBrowserItemControlBuilder<TreeViewItem>
    {
        private readonly TreeView _treeView;

        public TreeViewItemCubeBrowserBuilder(TreeView treeView)
        {
            _treeView = treeView;
        }

        public override void AddItem(TreeViewItem parent, TreeViewItem item)
        {
            parent.Items.Add(item);
        }

        public override void AddItem(TreeViewItem item)
        {
            _treeView.Items.Add(item);
        }

        /// <summary>
        /// The handler removes itself before running the action, so the lazy load runs only on the
        /// first expand of each item.
        /// </summary>
        public override void InvokeOnOpen(TreeViewItem item, Action action)
        {
            RoutedEventHandler openHandler = null;
            openHandler = (sender, args) =>
            {
                item.Expanded -= openHandler;
                action();
            };

            item.Expanded += openHandler;
        }

        public override void ClearItems(TreeViewItem item)
        {
            item.Items.Clear();
        }

        /// <summary>
        /// The header is built as ImageTextContent, which holds both the caption text and the icon.
        /// </summary>
        public override void InitializeItem(TreeViewItem item, string header, ImageSource icon)
        {

            TreeViewItem tvi = item;

            // для диффузной загрузки заготавливаем контент
            var itemContent = new ImageTextContent
                              {
                                  Text = header, 
                                  ImageSource = icon 
                              };

            tvi.Header = itemContent;

        }

    }

}
