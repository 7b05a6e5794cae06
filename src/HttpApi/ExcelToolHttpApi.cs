/*
 * Declares the ExcelToolHttpApi class, which has no members.
 */
namespace Zalvotia.Abp.ExcelTool.HttpApi
{
    public class ExcelToolHttpApi
    {
    }
}
