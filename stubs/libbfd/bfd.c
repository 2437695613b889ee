/*
 * A stand-in for libbfd, not libbfd itself: only the functions that SYRIRIA's Bfd class calls
 * (bfd_openr, bfd_close, bfd_get_error, bfd_errmsg). bfd_openr opens the file for reading and
 * hands back a structure laid out as Bfd.BfdWrapper.Bfd reads it; it reads no object format.
 * bfd_close closes the file and frees the structure. Build it as
 *   gcc -shared -fPIC -o libbfd.dll.so bfd.c
 * so that DllImport("libbfd.dll") finds it on .NET.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct bfd_hash_table
{
  void *table, *newfunc, *memory;
  unsigned int size, count, entsize, frozen;
};

/* The field order and sizes of Bfd.BfdWrapper.Bfd. */
typedef struct bfd
{
  unsigned int id;
  const char *filename;
  void *xvec, *iostream, *iovec, *lru_prev, *lru_next;
  unsigned int where, mtime, ifd, format, direction, flags, origin, proxy_origin;
  struct bfd_hash_table hash_table;
  void *sections, *section_last;
  unsigned int section_count, start_address, symcount;
  void *outsymbols;
  unsigned int dynsymcount;
  void *arch_info, *arelt_data, *my_archive, *archive_next, *archive_head, *nested_archives, *next;
  int archive_pass;
  void *j;
} bfd;

enum bfd_error { bfd_error_no_error, bfd_error_system_call };

static enum bfd_error last_error = bfd_error_no_error;
static int last_errno;
static unsigned int next_id;

bfd *
bfd_openr (const char *filename, const char *target)
{
  FILE *file = fopen (filename, "rb");
  bfd *abfd;

  (void) target;
  if (file == NULL)
    {
      last_errno = errno;
      last_error = bfd_error_system_call;
      return NULL;
    }
  abfd = calloc (1, sizeof (bfd));
  abfd->filename = strdup (filename);
  abfd->id = next_id++;
  abfd->iostream = file;
  return abfd;
}

int
bfd_close (bfd *abfd)
{
  int ok = fclose (abfd->iostream) == 0;

  free ((char *) abfd->filename);
  free (abfd);
  return ok;
}

unsigned int
bfd_get_error (void)
{
  return last_error;
}

/* As in libbfd, the text is not the caller's to free. */
const char *
bfd_errmsg (unsigned int error_code)
{
  switch (error_code)
    {
    case bfd_error_no_error:
      return "no error";
    case bfd_error_system_call:
      return strerror (last_errno);
    default:
      return "invalid error code";
    }
}
