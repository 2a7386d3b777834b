-- Schema of the asset management database (PostgreSQL).
-- users: the CMS users and their current login token, read by get_authenticateinfo for DmsPoll.
create table if not exists users (
    user_id bigint primary key,
    user_name varchar(255) not null,
    login_token integer
);

-- asset_server: the registry of asset servers that Utilities.ReadConfiguration registers into.
create table if not exists asset_server (
    identification varchar(64) primary key,
    pdf_callback_url varchar(1024),
    site_address varchar(255) not null,
    active boolean not null,
    date_modified timestamp not null
);

-- Returns the user's row only while the given login token is the user's current one.
-- The parameter names are quoted: the provider passes them by their exact names.
drop function if exists get_authenticateinfo(bigint, integer);
create or replace function get_authenticateinfo("inUserId" bigint, "inLoginToken" integer)
returns table (user_id bigint, user_name varchar) as $$
    select u.user_id, u.user_name from users u
    where u.user_id = $1 and u.login_token = $2;
$$ language sql stable;
