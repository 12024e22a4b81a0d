/*
 * Delegate returning a table's item list with an out index.
 */
using System.Collections ;

delegate ArrayList GetItemList (string tableName, out int index, bool newItems) ;
