using System;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid
{
    /// <summary>
    /// Содержит сведения об элементе.
    /// </summary>
    /// <typeparam name="T">Тип данных пользовательского объекта, инкапсулируемого в данном классе.</typeparam>
    public class MemberInfoWrapper<T>
    {
        /// <summary>
        /// Инкапсулируемый элемент.
        /// </summary>
        /// <remarks>
        /// Не может быть null.
        /// </remarks>
        public readonly MemberInfo Member;

        /// <summary>
        /// Инкапсулируемый пользовательский объект.
        /// </summary>
        public readonly T UserData;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MemberInfoWrapper{T}"/>.
        /// </summary>
        /// <param name="member"></param>
        public MemberInfoWrapper(MemberInfo member)
        {
            // A null member is rejected here, so Member is never null; the two-argument
            // constructor chains to this one and gets the same check.
            if (member == null)
                throw new ArgumentNullException("member");
            Member = member;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MemberInfoWrapper{T}"/>.
        /// </summary>
        /// <param name="member"></param>
        /// <param name="userData"></param>
        public MemberInfoWrapper(MemberInfo member, T userData)
            : this(member)
        {
            // With the one-argument constructor UserData stays default(T).
            UserData = userData;
        }
    }
}
