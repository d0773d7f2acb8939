using Microsoft.EntityFrameworkCore;

namespace FenbeRen.Zero.DAL;

/// <summary>
/// One mapping step for contexts of type TDbContext, applied lowest order first.
/// </summary>
public record DbContextOnModelCreating<TDbContext>(Action<ModelBuilder> Configure, int Order) where TDbContext : DbContext;
