using System;

namespace Interlayer
{
	/// <summary>
	/// Класс для создания внутренних классов
	/// </summary>
	public class ILClassFactory : IDisposable
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public ILClassFactory()
		{
		}

		/// <summary>
		/// Освобождает ресурсы, используемые объектом
		/// </summary>
		/// <param name="disposing">Если равно true, то производится окончательная очистка объекта</param>
		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Освобождает все ресурсы, используемые объектом
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) runs the cleanup; SuppressFinalize keeps a finalizer from repeating
			// it.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
