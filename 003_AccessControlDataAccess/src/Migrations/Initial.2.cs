#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace AccessControl.Data.Access.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
    }
}
