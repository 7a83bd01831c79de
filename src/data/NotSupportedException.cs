/*
 * Exception types for ECU and data failures, each with an empty constructor and a message
 * constructor. NotSupportedException derives from IOException, so any IOException handler also
 * catches it. Its name matches System.NotSupportedException, so callers qualify it fully.
 */
using System;
using System.IO;

namespace drarono.data
{
   public class NotSupportedException : IOException
   {
      public NotSupportedException() : base() {}

      public NotSupportedException(String text) : base(text) {}
   }

   public class IncompatibleException : Exception
   {
      public IncompatibleException() : base() {}

      public IncompatibleException(String text) : base(text) {}
   }

   public class InvalidStateException : Exception
   {
      public InvalidStateException() : base() {}

      public InvalidStateException(String text) : base(text) {}
   }
   
   public class NotLoadedException : Exception
   {
      public NotLoadedException() : base() {}

      public NotLoadedException(String text) : base(text) {}
   }
}
